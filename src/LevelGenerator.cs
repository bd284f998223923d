/*
 * Builds an endless track of level blocks ahead of the player and scrolls everything toward the
 * player by subtracting Speed from each tracked object every physics step. FixedUpdate first calls
 * CheckLevel, which destroys objects more than ClearDistance behind the player and extends each
 * open end (a "spire") that has come into view through SpawnLevel. SpawnLevel places a base block
 * with PlaceBlock, fills it with loose and bonus objects through GenerateGameBlocks, adds side
 * scenery, and queues the new open ends into newSpires. A branch moves to the next entry of
 * levelSequence once its block offset reaches the level length. RotateWorld starts a 90-degree
 * turn of WorldRoot, which FixedUpdate animates and then snaps to an exact angle, and block
 * spawning waits while the turn runs.
 */
using UnityEngine;

using System;


using System.Collections.Generic;



public class LevelGenerator : MonoBehaviour

{

	// Parent object for spawning block

	public GameObject WorldRoot;



	// Levels lists

	public GameLevel OutdoorsLevel = null;

	public GameLevel IndoorsLevel = null;

	public GameLevel OfficeLevel = null;

	public GameLevel MotelLevel = null;



	/// <summary>
	/// Index into levelSequence; startNextLevel wraps it back to 0 after the last entry.
	/// </summary>
	private int currentLevelIndex = 0;

	/// <summary>
	/// Must hold at least one entry, because currentLevelIndex indexes it directly.
	/// </summary>
	public GameLevelTag[] levelSequence = null;



	GameLevel currentGameLevel()

	{

		return gameLevel (levelSequence [currentLevelIndex]);

	}



	/// <summary>
	/// Any tag value not listed in the switch falls back to OutdoorsLevel.
	/// </summary>
	GameLevel gameLevel(GameLevelTag levelTag)

	{

		switch (levelTag) 

		{

		case GameLevelTag.OUTDOORS:

			return this.OutdoorsLevel;

		case GameLevelTag.HOTEL:

			return this.IndoorsLevel;

		case GameLevelTag.OFFICE:

			return this.OfficeLevel;

		case GameLevelTag.MOTEL:

			return this.MotelLevel;

		}

		return this.OutdoorsLevel;

	}

	/// <summary>
	/// Advances cyclically, e.g. with three entries the index goes 2 -&gt; 3 -&gt; wraps to 0.
	/// </summary>
	void startNextLevel()

	{

		currentLevelIndex ++;

		if (currentLevelIndex >= levelSequence.Length) 

		{

			currentLevelIndex = 0;

		}

		Debug.Log ("Switch level to " + levelSequence [currentLevelIndex]);

	}



	// World movement speed per step

	[HideInInspector]

	public Vector3 Speed;



	// Block info

	private readonly List<GameObject> _spawnedObjectsLevelBase = new List<GameObject> ();



	/// <summary>
	/// Side scenery; entries leave this list only in CheckLevel, where they are destroyed as they
	/// are removed, so the scrolling loop does not check for null.
	/// </summary>
	private readonly List<GameObject> _spawnedObjectsWorld = new List<GameObject> ();



	/// <summary>
	/// Loose and bonus objects; entries can be destroyed elsewhere (RemoveGameBlock), so the loops
	/// here prune null entries.
	/// </summary>
	private readonly List<GameObject> _spawnedObjectsBlocks = new List<GameObject> ();



	/// <summary>
	/// Objects with LooseBlock.Moving &gt; 0; a randomly spawned one is also in
	/// _spawnedObjectsBlocks, so it can be shifted by Speed twice in one step.
	/// </summary>
	private readonly List<GameObject> _spawnedObjectsMoving = new List<GameObject> ();



	[HideInInspector]

	public PlayerDirection playerDirection = PlayerDirection.FrontZ;



	// How long (meters) were be visibility, 50 - default

	public float MaxView = 50f;



	// Visibility distance, 50 - default

	public float ClearDistance = 50f;



	// Distance to next empty or loose block, one line

	public float BlockStep = 1f;



	// Player place

	[HideInInspector]

	public Vector3 playerCoordinates;



	// Rotation stuff

	private float rotationAngle = 0f;

	/// <summary>
	/// Remaining progress of a turn, set to 1 by RotateWorld and counted down in FixedUpdate;
	/// rotationAngle is the signed total turn in degrees.
	/// </summary>
	private float rotationTime = 0f;



	// Base difficulty degree in percent, 50 - default

	public float BaseGameDifficulty = 50f;



	void Start()

	{

		if (WorldRoot == null) 

		{

			WorldRoot = GameObject.FindGameObjectWithTag ("WorldRoot");

		}

		Ready = false;

	}



	void Update()

	{

	}



	private List<BaseLevel> spires = null;

	/// <summary>
	/// Rebuilt by each CheckLevel before it calls SpawnLevel, which appends to it, so SpawnLevel
	/// only works after CheckLevel has assigned it.
	/// </summary>
	private List<BaseLevel> newSpires = null;



	/// <summary>
	/// Stays false until the first unpaused FixedUpdate has finished.
	/// </summary>
	[HideInInspector]

	public bool Ready = false;



	void FixedUpdate()

	{

		if (ZALVITIA.Constants.GamePaused()) return;



		// Culling and spawning run before the move, so they see the positions left by the previous
		// step.
		CheckLevel ();



		// Zeroing y keeps the world from shifting vertically; the horizontal magnitude then sets
		// how fast a turn plays out.
		Speed.y = 0f;

		float wind = Speed.magnitude;



		// Just step move

		for (int i = 0; i < _spawnedObjectsWorld.Count; i++)

		{

			GameObject ob = _spawnedObjectsWorld [i];

			ob.transform.position -= Speed;

		}



		for (int i = 0; i < _spawnedObjectsLevelBase.Count; i++)

		{

			GameObject ob = _spawnedObjectsLevelBase [i];

			ob.transform.position -= Speed;

		}



		for (int i = 0; i < _spawnedObjectsBlocks.Count; i++)

		{

			GameObject ob = _spawnedObjectsBlocks [i];

			if (ob == null) 

			{

				_spawnedObjectsBlocks.RemoveAt (i);

				i--;

			}

			else 

			{

				ob.transform.position -= Speed;

			}



		}



		for (int i = 0; i < _spawnedObjectsMoving.Count; i++)

		{

			GameObject ob = _spawnedObjectsMoving [i];

			if (ob == null) 

			{

				_spawnedObjectsMoving.RemoveAt (i);

				i--;

			}

			else if (ob.transform.forward == Vector3.forward)

			{

				// A moving object gets this extra shift only while it faces world forward and its
				// z is below Moving * BlockStep, e.g. Moving 3 and BlockStep 1 gives z < 3.
				if (ob.transform.position.z < (ob.GetComponent<LooseBlock> ().Moving * this.BlockStep))

				{

					ob.transform.position -= Speed;

				}

			}

		}



		// Rotation

		if (this.rotationTime > 0f)

		{

			// rotationTime falls from 1 by t each step while the world turns by rotationAngle * t,
			// so the sum is about ±90 degrees; e.g. wind 0.5 and a 0.02 step give t = 0.1, i.e. 9
			// degrees over 10 steps. With zero wind, t stays 0 and the turn does not progress.
			float t = Time.deltaTime * wind * 10f;

			WorldRoot.transform.RotateAround (this.WorldRoot.transform.position, Vector3.up, this.rotationAngle * t);

			this.rotationTime -= t;

			// The last step can overshoot, so the rotation is snapped to the exact angle for the
			// new direction.
			if (rotationTime <= 0)

			{

				switch (playerDirection)

				{

				case PlayerDirection.FrontZ:

					WorldRoot.transform.rotation = new Quaternion ();

					break;

				case PlayerDirection.FrontX:

					WorldRoot.transform.rotation = Quaternion.AngleAxis(-90f, Vector3.up);

					break;

				case PlayerDirection.BackwardZ:

					WorldRoot.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);

					break;

				case PlayerDirection.BackwardX:

					WorldRoot.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);

					break;



				}

			}

		}



		Ready = true;

	}



	public bool IsRotating()

	{

		return (this.rotationTime > 0f);

	}



	/// <summary>
	/// Treats directions as a cycle where +1 is a right turn and BackwardX wraps to FrontZ; the
	/// same or the opposite direction changes nothing.
	/// </summary>
	public void RotateWorld(PlayerDirection newDirection)

	{

		if ((newDirection == (playerDirection + 1)) ||

			((newDirection == PlayerDirection.FrontZ) && (playerDirection == PlayerDirection.BackwardX)))	// right turn

		{

			rotationAngle = -90f;

			this.playerDirection = newDirection;

			this.rotationTime = 1f;

		}

		else if ((newDirection == (playerDirection - 1)) ||

			((playerDirection == PlayerDirection.FrontZ) && (newDirection == PlayerDirection.BackwardX)))	// left turn

		{

			rotationAngle = 90f;

			this.playerDirection = newDirection;

			this.rotationTime = 1f;

		};

	}



	/// <summary>
	/// Only z is compared; e.g. ClearDistance 50 with the player at z 0 removes anything below z
	/// -50.
	/// </summary>
	bool NeedRemove(Vector3 cp)

	{

		return cp.z < (playerCoordinates.z - ClearDistance);

	}



	/// <summary>
	/// With ClearDistance 50, a block counts as visible when x is within ±25 and z is between -50
	/// and 100 of the player. It must also face world forward, so a branch pointing sideways waits
	/// until a turn lines it up.
	/// </summary>
	bool Visible(BaseLevel go)

	{

		if ((go.transform.position.x > (playerCoordinates.x + ClearDistance / 2)) ||

			(go.transform.position.x < (playerCoordinates.x - ClearDistance / 2)))

		{

			return false;

		}



		if (go.transform.position.z < (playerCoordinates.z - ClearDistance))

		{

			return false;

		}



		if (go.transform.position.z > (playerCoordinates.z + (2 * ClearDistance)))

		{

			return false;

		}



		if (go.transform.forward != Vector3.forward)

		{

			return false;

		}



		return true;

	}



	/// <summary>
	/// Removing it from the list first stops its scrolling; it is then dropped 5 units along its
	/// own down axis and destroyed a second later.
	/// </summary>
	public void RemoveGameBlock(GameObject bb)

	{

		_spawnedObjectsBlocks.Remove (bb);

		bb.transform.Translate(-Vector3.up * 5f);

		Destroy (bb, 1f);

	}



	/// <summary>
	/// Puts an externally created object under WorldRoot and into the scrolled list, which
	/// CheckLevel culls.
	/// </summary>
	public void AddGameBlock(GameObject bb)

	{

		bb.transform.SetParent(this.WorldRoot.transform);

		_spawnedObjectsBlocks.Add (bb);

	}



	void CheckLevel()

	{

		for (int i = 0; i < _spawnedObjectsLevelBase.Count; i++) 

		{

			Vector3 cp = _spawnedObjectsLevelBase [i].transform.position;

			if (NeedRemove (cp)) 

			{

				// After RemoveAt, i-- keeps the loop on the element that moved into slot i; the
				// same pattern is used in each loop below.
				Destroy (_spawnedObjectsLevelBase [i]);

				_spawnedObjectsLevelBase.RemoveAt (i);

				i--;

			}

		}

		for (int i = 0; i < _spawnedObjectsWorld.Count; i++) 

		{

			Vector3 cp = _spawnedObjectsWorld [i].transform.position;

			if (NeedRemove (cp)) 

			{

				Destroy (_spawnedObjectsWorld [i]);

				_spawnedObjectsWorld.RemoveAt (i);

				i--;

			}



		}

		for (int i = 0; i < _spawnedObjectsBlocks.Count; i++) 

		{

			if (_spawnedObjectsBlocks [i] == null) 

			{

				_spawnedObjectsBlocks.RemoveAt (i);

				i--;

			} 

			else 

			{

				Vector3 cp = _spawnedObjectsBlocks [i].transform.position;

				if (NeedRemove (cp)) {

					Destroy (_spawnedObjectsBlocks [i]);

					_spawnedObjectsBlocks.RemoveAt (i);

					i--;

				}



			}

		}



		// Spires that fall behind are dropped without spawning anything after them, which ends
		// that branch.
		if (spires != null) 

		{

			for (int i = 0; i < spires.Count; i++) 

			{

				if (spires [i] == null) 

				{

					spires.RemoveAt (i);

					i--;

				}

				else

				{

					Vector3 cp = spires [i].transform.position;

					if (NeedRemove (cp))

					{

						Debug.Log ("Remove spire at " + spires [i].Offset);

						spires.RemoveAt (i);

						i--;

					}

				}

			}

		}



		newSpires = new List<BaseLevel>();

		if ((spires != null) && (spires.Count > 0))

		{

			for (int i = 0; i < spires.Count; i++) 

			{

				BaseLevel g = spires [i];

				if (g != null) {

					if (this.Visible (g)) 

					{

						// Spawn world from blocks

						this.SpawnLevel (g);

						// A visible spire is not carried over; SpawnLevel appends its successors
						// to newSpires instead.
						g.Tip = false;

					} else 

					{

						// Spires not yet visible are kept for a later step.
						newSpires.Add (g);

					} 

				}

			}

		} 

		else if (_spawnedObjectsLevelBase.Count <= 0)

		{

			// Runs only when there are no spires and no base blocks at all, and starts a fresh
			// branch at the origin.
			Debug.Log("Start new branch");

			SpawnLevel(null);

		}



		spires = newSpires;



	}





	/// <summary>
	/// Weighted roulette over BaseLevel.Probability; e.g. weights 1 and 3 draw r in 0..4, and r =
	/// 2.5 leaves 1.5 after the first and -1.5 after the second, so the second is picked. The tag
	/// is written onto the prefab's component and so carries over to instances.
	/// </summary>
	GameObject selectRandomBlock(GameLevelTag levelTag)

	{

		float sumProbability = 0f;



		GameObject[] levelBlocks = gameLevel (levelTag).LevelBlocks;

		foreach (GameObject ob in levelBlocks)

		{

			sumProbability += ob.GetComponent<BaseLevel>().Probability;

		}

		float r = UnityEngine.Random.Range(0f, sumProbability);



		foreach (GameObject ob in levelBlocks) 

		{

			BaseLevel r1 = ob.GetComponent<BaseLevel> ();

			r -= r1.Probability;

			if (r <= 0)

			{

				r1.levelTag = levelTag;

				return ob;

			}

		}



		// Reached only if r stays above 0 after every subtraction; the first block is then used.
		Debug.LogError ("Can't select random block");

		levelBlocks[0].GetComponent<BaseLevel>().levelTag = levelTag;

		return levelBlocks[0];

	}



	/// <summary>
	/// The level needs at least one block that goes through and turns neither way, or this loop
	/// never ends.
	/// </summary>
	GameObject selectStraightBlock(GameLevelTag levelTag)

	{

		GameObject r;

		bool found = false;

		do

		{

			r = selectRandomBlock (levelTag);

			BaseLevel bl = r.GetComponent<BaseLevel> ();

			bl.levelTag = levelTag;

			found = bl.GoThrough && !bl.GoLeft && !bl.GoRight;

		} while (!found);

		return r;

	}



	void SpawnLevel(BaseLevel prevBlock)

	{

		// During a turn the block is requeued and retried on a later step; a null entry is pruned
		// by CheckLevel.
		if (IsRotating ()) 

		{

			newSpires.Add (prevBlock);

			return;

		}

		GameObject newBlock;

		GameLevelTag levelTag = levelSequence[currentLevelIndex];

		int offset = 0;



		Vector3 place;

		Quaternion rot;



		if (prevBlock != null)

		{

			levelTag = prevBlock.levelTag;

			// The new block starts at the far edge of the previous one, and PlaceBlock then moves
			// it forward by half its own length so they meet; e.g. previous centre z 10 and length
			// 20 give edge z 20, and a new block of length 10 ends up centred at z 25.
			offset = prevBlock.Offset + 1;

			place = prevBlock.transform.position;

			place = place + prevBlock.transform.forward * (prevBlock.Length / 2);

			rot = prevBlock.transform.rotation;

		} 

		else

		{

			place = Vector3.zero;

			rot = new Quaternion();

		}



		// Check if level end

		if (offset >= gameLevel (levelTag).LevelLength) 

		{

			// The end block takes this offset, and place moves on by its full length, since
			// PlaceBlock centres it half a length past place.
			if (gameLevel (levelTag).EndBlock != null) 

			{

				Debug.Log ("Last block pos " + place);

				newBlock = gameLevel (levelTag).EndBlock;

				// add last block

				BaseLevel b = this.PlaceBlock (newBlock, offset, place, rot);

				this.GenerateGameBlocks (b);



				place = place + b.transform.forward * b.Length;

				prevBlock = newBlock.GetComponent<BaseLevel> ();

				newBlock = null;



			}



			// Only the first branch that finishes the current level advances the sequence; a
			// parallel branch of the same level then just switches to the new current tag.
			if (levelSequence [currentLevelIndex] == levelTag) 

			{

				startNextLevel ();

			}

			levelTag = levelSequence [currentLevelIndex];

			offset = 0;

		}



		// Spawn first normal block

		int first_line = 0;

		// Offset 0 happens only when levelTag equals the current sequence entry, so
		// currentGameLevel() and levelTag agree here.
		if (offset == 0) 

		{

			newBlock = currentGameLevel().StartBlock;

			if (newBlock == null) 

			{

				newBlock = selectStraightBlock (levelTag);

			} 

			else 

			{

				newBlock.GetComponent<BaseLevel>().levelTag = levelTag;

			}

			// The first 7 rows of a level's opening block stay free of generated objects.
			first_line = 7;

			Debug.Log ("First block pos " + place);

		}

		else

		{

			newBlock = selectRandomBlock (levelTag);

		}



		BaseLevel bl1 = PlaceBlock (newBlock, offset, place, rot);



		GenerateGameBlocks (bl1, first_line);



		// Scenery fills each side of the block that has no branch; it keeps its prefab rotation,
		// not the block's.
		if (gameLevel (levelTag).WorldBlocks.Length > 0)

		{

			if (!bl1.GoLeft)

			{

				newBlock = gameLevel (levelTag).WorldBlocks[UnityEngine.Random.Range(0, gameLevel (levelTag).WorldBlocks.Length)];

				GameObject gm = Instantiate (newBlock, 

					bl1.transform.position - (bl1.transform.right * (bl1.Width / 2)),

					newBlock.transform.rotation) as GameObject;

				gm.transform.SetParent(this.WorldRoot.transform);



				this._spawnedObjectsWorld.Add (gm);

			}



			if (!bl1.GoRight)

			{

				newBlock = gameLevel (levelTag).WorldBlocks[UnityEngine.Random.Range(0, gameLevel (levelTag).WorldBlocks.Length)];

				GameObject gm = Instantiate (newBlock, 

					bl1.transform.position + (bl1.transform.right * (bl1.Width / 2)),

					newBlock.transform.rotation) as GameObject;

				gm.transform.SetParent(this.WorldRoot.transform);

				this._spawnedObjectsWorld.Add (gm);

			}



		}



		// A block that goes through becomes an open end; otherwise it is marked as a dead end.
		if (bl1.GoThrough) 

		{

			newSpires.Add (bl1);

		} 

		else 

		{

			bl1.Tip = false;

		}



		if (bl1.GoLeft) 

		{

			// A side branch is always a straight block, facing sideways from the block's edge at
			// the next offset, so it does not fork again at once.
			rot = Quaternion.LookRotation(- bl1.transform.right, Vector3.up);

			BaseLevel bl2 = PlaceBlock (selectStraightBlock (levelTag),  offset + 1,

				bl1.transform.position - bl1.transform.right * (bl1.Width / 2), rot);

			newSpires.Add (bl2);

			GenerateGameBlocks (bl2);

		}

		if (bl1.GoRight) 

		{

			rot = Quaternion.LookRotation(bl1.transform.right, Vector3.up);

			BaseLevel bl2 = PlaceBlock (selectStraightBlock (levelTag), offset + 1,

				bl1.transform.position + bl1.transform.right * (bl1.Width / 2), rot);

			newSpires.Add (bl2);

			GenerateGameBlocks(bl2);

		}



	}



	/// <summary>
	/// Instantiates at place, moves forward half the template's length along its own axis so place
	/// becomes its near edge, then marks it as an open end and tracks it for scrolling and culling.
	/// </summary>
	BaseLevel PlaceBlock(GameObject newBlockTemplate, int nOffset, Vector3 place, Quaternion rot)

	{

		GameObject newBlock = Instantiate (newBlockTemplate, place, rot) as GameObject;



		newBlock.transform.Translate (new Vector3(0, 0, newBlockTemplate.GetComponent<BaseLevel>().Length / 2));



		newBlock.GetComponent<BaseLevel> ().Offset = nOffset;

		newBlock.GetComponent<BaseLevel> ().Tip = true;

		newBlock.transform.SetParent(this.WorldRoot.transform);



		this._spawnedObjectsLevelBase.Add (newBlock);

		return newBlock.GetComponent<BaseLevel>();

	}



	/// <summary>
	/// Lanes 0, 1 and 2 are left, centre and right; any other lane number is never allowed.
	/// </summary>
	bool checkLooseObjectLine(GameObject ob, int line)

	{

		switch (line)

		{

		case 0:

			return ob.GetComponent<LooseBlock> ().PlaceLeft;

		case 1:

			return ob.GetComponent<LooseBlock> ().PlaceCenter;

		case 2:

			return ob.GetComponent<LooseBlock> ().PlaceRight;

		}

		return false;

	}



	/// <summary>
	/// Only blocks whose MinDifficulty is at most the given value and that allow the lane are
	/// weighed; the fallback can return a block that fails both, so the caller checks the lane
	/// again.
	/// </summary>
	GameObject selectRandomLooseBlock(GameObject[] looseBlocks, float minDifficulty = 0, int line = 0)

	{

		float sumProbability = 0f;



		foreach (GameObject ob in looseBlocks)

		{

			if (ob.GetComponent<LooseBlock>().MinDifficulty <= minDifficulty && checkLooseObjectLine (ob, line))

			{

				sumProbability += ob.GetComponent<LooseBlock>().Probability;

			}

		}

		float r = UnityEngine.Random.Range(0f, sumProbability);



		foreach (GameObject ob in looseBlocks) 

		{

			var b = ob.GetComponent<LooseBlock>();

			if (b.MinDifficulty <= minDifficulty && checkLooseObjectLine (ob, line))

			{

				r -= b.Probability;

				if (r <= 0)

				{

					return ob;

				}

			}

		}

		Debug.LogError ("Can't select random loose block");

		if (looseBlocks.Length > 0) return looseBlocks[0];

		return null;

	}



	/// <summary>
	/// Same roulette with no filter; an empty array returns null.
	/// </summary>
	GameObject selectRandomBonusBlock(GameObject[] bonusBlocks)

	{

		float sumProbability = 0f;



		foreach (GameObject ob in bonusBlocks)

		{

			sumProbability += ob.GetComponent<BonusBlock>().Probability;

		}

		float r = UnityEngine.Random.Range(0f, sumProbability);



		foreach (GameObject ob in bonusBlocks) 

		{

			var b = ob.GetComponent<BonusBlock>();

			r -= b.Probability;

			if (r <= 0)

			{

				return ob;

			}

		}

		Debug.LogError ("Can't select random bonus block");

		if (bonusBlocks.Length > 0) return bonusBlocks[0];

		return null;

	}



	/// <summary>
	/// The content each lane will get in the next row.
	/// </summary>
	enum BlockPattern

	{

		BP_EMPTY,

		BP_COIN,

		BP_LOOSE,

		BP_MAX

	};



	void GenerateGameBlocks(BaseLevel hostObject, int emptyLines = 0)

	{

		// Blocks without random content only register their hand-placed moving loose children.
		if (!hostObject.RandomGameObjects)

		{

			LooseBlock[] ob = hostObject.GetComponentsInChildren<LooseBlock> ();

			foreach (LooseBlock o in ob)

			{

				if (o.Moving > 0)

				{

					this._spawnedObjectsMoving.Add (o.gameObject);

				}

			}

			return;

		}



		// Rows are scanned from the far end back toward the near end; each row places what the
		// previous row's pass decided, then decides the next row.
		BlockPattern[] pattern = new BlockPattern[3]{BlockPattern.BP_EMPTY, BlockPattern.BP_EMPTY, BlockPattern.BP_EMPTY};



		float sz = hostObject.Length;

		GameObject[] looseBlocks = gameLevel(hostObject.levelTag).LooseBlocks;

		GameObject[] bonusBlocks = gameLevel(hostObject.levelTag).BonusBlocks;



		if ((looseBlocks != null) && (looseBlocks.Length > 0))

		{

			// Difficulty grows with depth into the level, e.g. 50 + 3 * 4 = 62 at offset 3; it
			// filters loose blocks and weights the loose outcome below.
			float internalDiff = this.BaseGameDifficulty + (hostObject.Offset * 4);



			int next_string = 0;

			float pz_max = sz / 2;



			// emptyLines trims rows from the near end, e.g. length 10, BlockStep 1 and 7 empty
			// lines scan z 5 down to 2.
			for (float pz_min = -sz / 2 + (this.BlockStep * emptyLines), pz = pz_max; pz >= pz_min; pz -= this.BlockStep) 

			{

				// Rows within one BlockStep of the block centre stay empty and reset every lane.
				if ((pz >= -this.BlockStep) && (pz <= this.BlockStep))

				{

					pattern[0] = pattern[1] = pattern[2] = BlockPattern.BP_EMPTY;

					continue;

				}



				// Through

				if (!hostObject.GoThrough)

				{

					// A dead-end block only gets content in its near half.
					if (pz > 0) continue;

				}



				// A multi-row object placed earlier skips the following rows in all lanes, not
				// just its own.
				if (next_string > 0) 

				{

					next_string--;

					continue;

				}



				// Lanes sit at local x of -BlockStep, 0 and +BlockStep.
				float tmpx = -this.BlockStep;

				for (int i = 0;  i < 3; i++)

				{

					switch (pattern[i])

					{

					case BlockPattern.BP_COIN:

						{

							GameObject newBonus = selectRandomBonusBlock (bonusBlocks);

							if (newBonus != null)

							{

								GameObject newObject = Instantiate (newBonus, 

									hostObject.transform.position, hostObject.transform.rotation) as GameObject;



								newObject.transform.Translate (new Vector3(tmpx, 0, pz));

								newObject.transform.SetParent(this.WorldRoot.transform);

								this._spawnedObjectsBlocks.Add (newObject);

								next_string += newBonus.GetComponent<BonusBlock>().Length - 1;

							}

						}

						break;

					case BlockPattern.BP_LOOSE:

						{

							GameObject newLoose = selectRandomLooseBlock (looseBlocks, internalDiff, i);

							// The lane is checked again because the selection fallback ignores it.
							if ((newLoose != null) && checkLooseObjectLine (newLoose, i))

							{

								GameObject newObject = Instantiate (newLoose, 

									hostObject.transform.position, hostObject.transform.rotation) as GameObject;

								newObject.transform.Translate (new Vector3(tmpx, 0, pz));

								var rotate = newLoose.GetComponent<LooseBlock>().RandomRotate;

								var s = newLoose.GetComponent<LooseBlock>().RandomScale;

								if (rotate != 0) newObject.transform.RotateAround(newObject.transform.position, Vector3.up,

									UnityEngine.Random.Range(-rotate, +rotate));

								if (s != 1.0f)

								{

									// Uniform scale between RandomScale and 1 in either order,
									// e.g. 0.8 gives 0.8 to 1.
									float ss = UnityEngine.Random.Range(Mathf.Min(s, 1.0f), Mathf.Max(s, 1.0f)); 

									newObject.transform.localScale = new Vector3(ss, ss, ss);

								}

								newObject.transform.SetParent(this.WorldRoot.transform);

								this._spawnedObjectsBlocks.Add (newObject);



								LooseBlock loose = newLoose.GetComponent<LooseBlock>();

								next_string += loose.Length + loose.Moving;

								if (loose.Moving > 0)

								{

									this._spawnedObjectsMoving.Add (newObject);

								}

							}

						}

						break;

					} // switch (pattern[i])



					tmpx += this.BlockStep;



				} // for (int i = 0; i < 3; i++)

			

				// no 3 loose blocks

				bool cb = false;

				// Loose lanes are cleared after each row so they never repeat, while a coin lane
				// stays and repeats each row; cb stops a second coin lane.
				for (int i = 0; i < 3; i++)

				{

					if (pattern[i] == BlockPattern.BP_LOOSE)

					{

						pattern[i] = BlockPattern.BP_EMPTY;

					}

					if (pattern [i] == BlockPattern.BP_COIN) cb = true;

				}



				int insertPos = UnityEngine.Random.Range(0, 3);

				// Using difficulty

				float l = 50;

				float h = internalDiff;

				float m = 25;

				float n = 30;

				// Weights are 50 empty, internalDiff loose, 25 coin and 30 swap; with internalDiff
				// 62 the total is 167, so r up to 50 changes nothing, up to 112 adds loose, up to
				// 137 adds a coin, and above that swaps two neighbouring lanes.
				float r = UnityEngine.Random.Range (0, l + h + m + n);

				if (r <= l) 

				{

					// Empty block will be

					continue;

				}

				if (r <= (l + h))

				{

					// New loose will be

					pattern [insertPos] = BlockPattern.BP_LOOSE;

				} 

				else if (r <= (l + h + m))

				{

					// New coin will be

					if (!cb) pattern [insertPos] = BlockPattern.BP_COIN;

				} 

				else if (insertPos > 0)

				{

					BlockPattern bp = pattern [insertPos];

					pattern [insertPos] = pattern[insertPos - 1];

					pattern[insertPos-1] = bp;

				}

				else 

				{

					BlockPattern bp = pattern [insertPos];

					pattern [insertPos] = pattern[insertPos + 1];

					pattern[insertPos + 1] = bp;

				}

			}



		} // if ((looseBlocks != null) && (looseBlocks.Length > 0))



	}



}
