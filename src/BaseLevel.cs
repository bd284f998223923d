using UnityEngine;

/// <summary>
/// Holds a track piece's settings only, with no behaviour of its own.
/// </summary>
public class BaseLevel : MonoBehaviour {
	public float Probability = 1;
	public GameLevelTag levelTag;
	public bool GoThrough = true;
	public bool GoLeft = false;
	public bool GoRight = false;
	public float Length = 10;
	public float Width = 6;
	public int Offset = 0;
	public bool Tip = false;
	public bool RandomGameObjects = true;
}
