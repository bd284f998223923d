/*
 * Per-block bonus settings: ammo, speed bonus, probability, coins and length.
 */
using UnityEngine;

public class BonusBlock : MonoBehaviour {
    public int Ammo = 0;
    public bool BonusSpeed = false;
    public float Probability = 1;
    public int Coins = 1;
    public int Length = 1;
}
