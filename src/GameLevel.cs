using UnityEngine;

/// <summary>
/// Holds one level's pieces for LevelGenerator: track, scenery, obstacles and pickups.
/// </summary>
public class GameLevel : MonoBehaviour {
	public GameObject[] LevelBlocks;
	public GameObject[] WorldBlocks;
	public GameObject[] LooseBlocks;
	public GameObject[] BonusBlocks;
	public GameObject StartBlock;
	public GameObject EndBlock;
	public int LevelLength = 10;
}
