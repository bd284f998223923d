using UnityEngine;

/// <summary>
/// Holds an obstacle's settings only, with no behaviour of its own.
/// </summary>
public class LooseBlock : MonoBehaviour {
	public int Moving = 0;
	public int Length = 1;
	public bool PlaceLeft = true;
	public bool PlaceCenter = true;
	public bool PlaceRight = true;
	public float MinDifficulty = 0;
	public float Probability = 1;
	public float RandomRotate = 0;
	public float RandomScale = 1;
	public bool LowBlock = false;
	public bool HiBlock = false;
	public int Penalty = 1;
}
