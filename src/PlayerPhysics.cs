/*
 * Runs the player of a lane-based runner: the player only shifts sideways and vertically, while
 * its forward motion is handed each physics step to the LevelGenerator as a speed vector. Update
 * probes the scene with raycasts for ground, bonus blocks, hazard blocks and side walls, turns
 * keyboard and swipe input into Jump, Slide, Roll and Fire, then eases position, lean, height and
 * animations toward their targets. FixedUpdate applies gravity, adds the decaying jump
 * acceleration, counts distance, feeds the generator and carries out world turns requested earlier
 * by Slide. The two loops share state: _distanceToGround and currentBlock are written in Update
 * and read in FixedUpdate, LeftTurn and RightTurn are set by Slide and consumed in FixedUpdate,
 * and CRoad is the lane target that Update lerps toward. Loose clears PhysicsActive, which halts
 * both loops and schedules FinishGame.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using UnityEngine.UI;

public class PlayerPhysics : MonoBehaviour
{
    /// <summary>
    /// Length of the downward ground ray, set in Update; it is forced to BaseHeight * 10 when the
    /// ray hits nothing under a Levelbase, so FixedUpdate then treats the player as airborne.
    /// </summary>
    float _distanceToGround;
    /// <summary>
    /// Forward and downward distances to the nearest Looseblock, filled by DistanceToBlock each
    /// frame and compared against ZWidth and BaseHeight.
    /// </summary>
    float _distanceToLs;
    /// <summary>
    /// Nearest side-wall hits on LevelLayerMask, capped at ZWidth * 10 when no ray hits; used to
    /// bounce back from a slide into a wall.
    /// </summary>
    float _distanceToRight;
    float _distanceToLeft;
    float _distanceToLsY;

    /// <summary>
    /// Each airborne fixed step subtracts GroundStr / 6 / 1000 from _force.y; with 18.26 that is
    /// about 0.003 per step, and the amounts add up until the player lands.
    /// </summary>
    [Tooltip("Acceleration of gravity"), Range(1f, 100f)]
    public float GroundStr = 18.26f;

    /// <summary>
    /// Changes at runtime while rolling; OHeight holds the standing value taken in Start so it can
    /// be restored.
    /// </summary>
    [Range(0.001f, 20f), Tooltip("Height of normal run model")]
    public float BaseHeight;
    [Tooltip("Height of rolling"), Range(0.001f, 20f)]
    public float RollHeight;
    [Tooltip("HWidth of model on Z-axis"), Range(0.001f, 20f)]
    public float ZWidth;
    [Range(0.001f, 20f), Tooltip("Width of model on X-axis")]
    public float XWidth;

    /// <summary>
    /// Becomes the z part of _force each frame and grows by ForceAdd whenever a block with a higher
    /// Offset is reached.
    /// </summary>
    [Range(0.001f, 5f), Tooltip("Base strength to move forward")]
    public float BaseForce = 0.1f;

    [Range(1f, 100f), Tooltip("Speed between tracks")]
    public float SidewaysSpeed = 10f;

    [Range(0.1f, 100f), Tooltip("Base Jump force on Y-axis")]
    public float JumpVelocity;

    [Tooltip("Adding to the BaseForce"), Range(0.001f, 1f)]
    public float ForceAdd = 0.002f;
    [Range(0.1f, 10f), Tooltip("Time for rolling")]
    public float PeriodRoll = 1f;
    [Range(1f, 50f), Tooltip("Speed of fade in/out rolling")]
    public float RollSwipeT = 10f;
    /// <summary>
    /// CRoad is the target x of the player and moves in steps of RoadWidth between LeftRoad and
    /// RightRoad. With the defaults the lanes are -1.5, 0 and 1.5; a further step past 2 or -2 is
    /// taken by Slide as a turn request instead of a lane change.
    /// </summary>
    [Range(-10, 10), Tooltip("Leftmost road")]
    public float LeftRoad = -2.0f;
    [Tooltip("Rightmost road"), Range(-10, 10)]
    public float RightRoad = 2.0f;
    [Tooltip("Road width"), Range(0.1f, 10f)]
    public float RoadWidth = 1.5f;
    [Range(-10, 10), Tooltip("Start road")]
    public float CRoad = 0;
    [HideInInspector]
    public float Speed;

    /// <summary>
    /// Penalty points come from LooseBlock.Penalty; reaching MaxPenalty loses the run, and one
    /// point decays every PenaltyTime seconds.
    /// </summary>
    [Range(1, 10)]
    public int MaxPenalty = 5;
    [HideInInspector]
    public int currentPenalty;
    [Range(0.5f, 50)]
    public float PenaltyTime = 10;

    public bool DebugWindow;

    public bool AirControll = true;

    public AudioClip MusicIntro;
    public AudioClip MusicLoop;

    [HideInInspector]
    public int Score;
    [HideInInspector]
    public int TotalScore;
    [HideInInspector]
    public float Distance;
    public int Tickets;
    public int Place;
    public int Bullets;

    public Text ScoreText;
    public Text DistanceText;
    public Text TicketsText;
    public Text PlaceText;
    public Text BulletsText;

    [HideInInspector]
    public bool PhysicsActive = true;

    [HideInInspector]
    public bool OnGround = false;
    [HideInInspector]
    public bool InSlide = false;

    [HideInInspector]
    public bool IsRolling = false;

    Vector3 _force;
    Vector3 _acceleration;

    RaycastHit _hit;
    RaycastHit _hit2;

    /// <summary>
    /// Highest BaseLevel.Offset reached so far; it only grows, so each block raises BaseForce once.
    /// </summary>
    [HideInInspector]
    public int Position = 0;

    /// <summary>
    /// Seconds left in the current roll, started at PeriodRoll by Roll.
    /// </summary>
    float _timeleftRoll = 0;
    bool _swiping = false;
    /// <summary>
    /// Set by Jump and cleared in Update once FixedUpdate reports the player airborne. Until then
    /// Update keeps calling Jump, because vertical acceleration is zeroed every frame while
    /// OnGround.
    /// </summary>
    bool _jumpEn = false;

    bool _eventSent = false;

    Vector2 _lastPosition;

    LevelGenerator _gen;
    /// <summary>
    /// Set to OHeight while rolling; once it is nonzero, BaseHeight eases back toward OHeight
    /// whenever the player is not rolling.
    /// </summary>
    [HideInInspector]
    public float TmpHeight = 0;
    [HideInInspector]
    public float OHeight = 0;

    string debugLine;

    GameObject splashObject;
    GameObject body;

    /// <summary>
    /// Treated as a ring of four directions: a left turn steps down and wraps to BackwardX, a right
    /// turn steps up and wraps to FrontZ.
    /// </summary>
    PlayerDirection currentDirection = PlayerDirection.FrontZ;
    /// <summary>
    /// BaseLevel found under the player by the ground ray; it is null when the ray hits something
    /// that is neither a Levelbase nor inside one.
    /// </summary>
    BaseLevel currentBlock;

    /// <summary>
    /// Turn requests made by Slide; they stay pending until FixedUpdate performs the turn at a
    /// crossing or a plain lane change clears them.
    /// </summary>
    bool LeftTurn = false;
    bool RightTurn = false;

    AudioSource audioSource;

    public LayerMask BonusLayerMask;
    public LayerMask BlocksLayerMask;
    public LayerMask LevelLayerMask;

    public ZALVITIA.GameMenu gameMenu;

    public Father FatherObject;

    float penaltyTimer;
    float fireTimer;
    float jumpTimer;
    float fatherOffset;

    public GameObject SmokeObject;
    public GameObject BulletObject;
    public GameObject turnLeftButton;
    public GameObject turnRightButton;
    public GameObject fireButton;

    public Material blueBoots;
    public Material redBoots;
    public Material purpleBoots;
    public Material greenBoots;
    public Material yellowBoots;
    public Material blackBoots;

    /// <summary>
    /// Scratch vectors for ray origins and directions. Each probe sets only the components it
    /// needs, so later probes rely on values left over from earlier ones.
    /// </summary>
    Vector3 v1;
    Vector3 v2;
    Vector3 v3;

    /// <summary>
    /// Fixed facing; the turn checks compare its negation, +z, with the current block's forward, so
    /// only blocks whose forward is +z allow a turn.
    /// </summary>
    Vector3 playerForward = -Vector3.forward;

    /// <summary>
    /// Applies the bought boots material before Start runs.
    /// </summary>
    public void Awake()
    {
        InitPurchases();
    }

    void Start()
    {
        ZALVITIA.Constants.LoginUser();

        // Stores the standing height before any roll can shrink BaseHeight.
        OHeight = BaseHeight;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
        QualitySettings.antiAliasing = 8;
        Application.targetFrameRate = 60;


        _gen = GetComponent<LevelGenerator>();
        if (_gen == null)
        {
            UnityEngine.Debug.LogError("No Level Generator script on the Player!");
        }

        // The clip data is loaded only when the AudioSource is fetched here for the first time.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            MusicIntro.LoadAudioData();
            MusicLoop.LoadAudioData();
        }

        // The intro plays once without looping; FixedUpdate swaps in MusicLoop once the source
        // stops playing.
        audioSource.clip = MusicIntro;
        audioSource.loop = false;
        audioSource.Play();
        GetComponent<ZALVITIA.AudioVolume>().updateVolume();


        if (splashObject == null)
        {
            splashObject = GameObject.FindGameObjectWithTag("splash");
        }

        splashObject.SetActive(false);

        if (body == null)
        {
            body = GameObject.FindGameObjectWithTag("Player");
        }

        // The run animation loops until jump, roll, shoot or hit animations replace it; timers in
        // Update cross-fade back to it.
        body.GetComponent<Animation>().PlayQueued("S_Run");
        body.GetComponent<Animation>().wrapMode = WrapMode.Loop;

        currentDirection = PlayerDirection.FrontZ;
        Score = 0;
        Bullets = 0;

        gameMenu.StartAnimation();
    }

    /// <summary>
    /// Debug overlay. The last line shows the block flags gathered in debugLine, the lane target, a
    /// pending turn as (R) or (L), and "+" while at a crossing.
    /// </summary>
    void OnGUI()
    {
        if (DebugWindow)
        {
            GUI.Box(new Rect(2, 5, 205, 200), string.Empty);
            GUI.Label(new Rect(5, 5, 200, 30), "Height: " + _distanceToGround);
            GUI.Label(new Rect(5, 25, 200, 30), "Length: " + _distanceToLs);
            GUI.Label(new Rect(5, 45, 200, 30), "distanceToRight: " + _distanceToRight);
            GUI.Label(new Rect(5, 65, 200, 30), "distanceToLeft: " + _distanceToLeft);
            GUI.Label(new Rect(5, 85, 200, 30), "Penalty: " + currentPenalty + " (" + penaltyTimer + ")");
            GUI.Label(new Rect(5, 105, 140, 30), "Speed: " + Speed + " m/s");
            GUI.Label(new Rect(5, 125, 200, 30), "IsRolling: " + IsRolling + "(" + _timeleftRoll + ")");
            GUI.Label(new Rect(5, 145, 200, 30), "OnGround: " + OnGround);
            GUI.Label(new Rect(5, 165, 200, 30), "PhysicsActive: " + PhysicsActive);
            GUI.Label(new Rect(5, 185, 200, 30), debugLine + CRoad + (RightTurn ? "(R)" : LeftTurn ? "(L)" : string.Empty) + (IsRoadCross() ? "+" : string.Empty));
        }
    }

    /// <summary>
    /// Trigger contacts take the same routes as the raycast probes in Update, so a block can be
    /// handled by either path.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        UnityEngine.Debug.Log("Trigger enter with " + other.tag);
        if (other.tag == "Looseblock")
        {
            LooseBlock lb = other.GetComponent<LooseBlock>();
            MayBeLoose(lb, "Collide with loose block");
        }
        else if (other.tag == "Bonusblock")
        {
            UseBonusBlock(other.gameObject);
        }
    }

    /// <summary>
    /// Decides what a hazard block does. Thrown blocks are skipped. A roll passes blocks not marked
    /// LowBlock, and a jump passes blocks not marked HiBlock. Any other contact adds the block's
    /// penalty, plays a hit animation or the critical-hit animation, and throws the block.
    /// </summary>
    public void MayBeLoose(LooseBlock lb, string reason)
    {
        if (lb == null || lb.gameObject == null)
        {
            return;
        }

        Throwable thr = lb.gameObject.GetComponent<Throwable>();
        if (thr && thr.IsThrowed())
        {
            UnityEngine.Debug.Log("The block already throwed");
            return;
        }

        if (!lb)
        {
            UnityEngine.Debug.Log("Tag Looseblock without object LooseBlock!");
            Loose(reason);
        }
        else if (IsRolling && !lb.LowBlock)
        {
            UnityEngine.Debug.Log("Rolling successful");
        }
        else if (!OnGround && !lb.HiBlock)
        {
            UnityEngine.Debug.Log("Jumping successful");
        }
        else
        {
            // The block's penalty is zeroed after it is added, so repeated probes of the same
            // block add nothing more. Example: currentPenalty 3 plus a block with Penalty 2 gives
            // 5, which loses the run when MaxPenalty is 5.
            currentPenalty += lb.Penalty;
            lb.Penalty = 0;

            if (FatherObject)
            {
                FatherObject.SetProgress(currentPenalty);
            }
            else
            {
                UnityEngine.Debug.LogError("I'm your father, Luke!");
            }

            if (currentPenalty >= MaxPenalty)
            {
                Loose(reason);

                body.GetComponent<Animation>().Stop();
                body.GetComponent<Animation>().wrapMode = WrapMode.Once;
                body.GetComponent<Animation>().PlayQueued("S_CritHit");
            }
            else
            {
                // Restarts the decay countdown, so a point drops only after PenaltyTime seconds
                // with no further penalty.
                penaltyTimer = PenaltyTime;
                Animation anim = body.GetComponent<Animation>();
                anim.Play("S_Hit");
                anim["S_Hit"].wrapMode = WrapMode.Once;
                anim.PlayQueued("S_Run", QueueMode.CompleteOthers);
            }

            if (thr)
            {
                // After the throw, IsThrowed makes later calls for this block return early at the
                // check above.
                thr.Throw(new Vector3(30.0f, 10f, 20f));
            }
        }
    }

    public void Loose(string reason)
    {
        // A run is lost once: a second call in the same frame would finish the game twice.
        if (!PhysicsActive)
        {
            return;
        }
        // With PhysicsActive false, Update returns at once and FixedUpdate zeroes the generator
        // speed, which freezes the run.
        PhysicsActive = false;
        turnLeftButton.SetActive(false);
        turnRightButton.SetActive(false);

        UnityEngine.Debug.Log("You loose: " + reason);
        // Distance counts a tenth: Score 40 and Distance 1234.5 give 40 + 123 = 163.
        TotalScore = Score + (int)(Distance * 0.1f);
        // Called by name after one second, so the method name must stay in step with this string.
        Invoke("FinishGame", 1f);
    }

    /// <summary>
    /// Stops the music, hands control back to the menu and reports the final numbers.
    /// </summary>
    void FinishGame()
    {
        audioSource.Stop();
        gameMenu.onCommand("unlock");
        gameMenu.restartTimeOut(50);

        ZALVITIA.Constants.GameOver(Score, Distance, TotalScore);
    }

    /// <summary>
    /// True when the current block's z lies strictly within RoadWidth of the player's z. Example:
    /// with RoadWidth 1.5 and the player at z 0, a block at 1.2 counts and a block at 1.5 does not.
    /// </summary>
    bool IsRoadCross()
    {
        if (!currentBlock)
        {
            return false;
        }
        if (currentBlock.transform.position.z > transform.position.z - RoadWidth)
        {
            if (currentBlock.transform.position.z < transform.position.z + RoadWidth)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// c is a signed lateral step, usually plus or minus RoadWidth. A positive step leans the
    /// player to -150 degrees about y and a negative step to +150; Update eases this back to facing
    /// -z, so the lean is brief. Turns are only requested here and carried out in FixedUpdate.
    /// </summary>
    public void Slide(float c)
    {
        if (!OnGround && !AirControll)
        {
            return;
        }

        if (c > 0)
        {
            transform.rotation = Quaternion.AngleAxis(-150, Vector3.up);
        }
        else if (c < 0)
        {
            transform.rotation = Quaternion.AngleAxis(+150, Vector3.up);
        }

        /// left turn 
        if (CRoad + c < LeftRoad && !_gen.IsRotating())
        {
            UnityEngine.Debug.Log("Slow rotate left");
            LeftTurn = true;
            return;
        }

        /// right turn 
        if (CRoad + c > RightRoad && !_gen.IsRotating())
        {
            UnityEngine.Debug.Log("Slow rotate right");
            RightTurn = true;
            return;
        }

        // At a crossing whose block faces +z, a step toward an allowed side becomes a turn request
        // instead of a lane change.
        if (IsRoadCross() && -playerForward == currentBlock.transform.forward && !_gen.IsRotating())
        {
            if (currentBlock.GoLeft && c < 0f)
            {
                UnityEngine.Debug.Log("Fast rotate left");
                LeftTurn = true;
                return;
            }
            if (currentBlock.GoRight && c > 0f)
            {
                UnityEngine.Debug.Log("Fast rotate right");
                RightTurn = true;
                return;
            }
        }

        CRoad += c;
        // The father object's x mirrors the lane at a fifth of its size: CRoad 1.5 gives -0.3.
        fatherOffset = -CRoad * 0.2f;
        // InSlide lets Update undo this step if a wall is then closer than XWidth on either side.
        InSlide = true;
        LeftTurn = RightTurn = false;
    }

    /// <summary>
    /// In the air this starts no roll; it only flips upward acceleration to downward so the player
    /// drops sooner. On the ground it starts the tackle animation and the roll timer, and
    /// BaseHeight then shrinks in Update.
    /// </summary>
    public void Roll()
    {
        if (!OnGround)
        {
            if (_acceleration.y > 0)
            {
                _acceleration.y *= -1;
            }
            return;
        }

        body.GetComponent<Animation>().Stop();
        body.GetComponent<Animation>().wrapMode = WrapMode.Once;
        body.GetComponent<Animation>().PlayQueued("S_Tackle");        
        IsRolling = true;
        _timeleftRoll = PeriodRoll;
    }

    /// <summary>
    /// Uses one bullet, plays the shoot animation and sets a one-second timer after which Update
    /// returns to the run animation. The fire button's pulse stops when the last bullet is gone;
    /// AddAmmo turns it back on.
    /// </summary>
    public void Fire()
    {
        if (Bullets > 0)
        {
            Bullets--;
            BulletsText.text = Bullets.ToString();
            
            body.GetComponent<Animation>().Stop();
            body.GetComponent<Animation>().wrapMode = WrapMode.Once;
            body.GetComponent<Animation>().PlayQueued("S_Shoot");
            
            fireTimer = 1f;

            PerformShoot();

            if (Bullets <= 0)
            {
                Pulsar pulsar = fireButton.GetComponent<Pulsar>();
                pulsar.Wave = 0f;
            }
        }
    }

    void PerformShoot()
    {
        // The bullet spawns at the lane's x, and BaseHeight is used for both its y and its z.
        Vector3 pos = new Vector3(CRoad, BaseHeight, BaseHeight);
        GameObject go = Instantiate(
            BulletObject,
            pos,
            Quaternion.identity
        ) as GameObject;
        go.GetComponent<Bullet>().Generator = _gen;
        go.GetComponent<Bullet>().Player = this;

        // The bullet is destroyed after three seconds whether or not it has hit anything.
        Destroy(go, 3);
    }

    /// <summary>
    /// Adds JumpVelocity upward to _acceleration. That value decays in Update and is added to
    /// _force in FixedUpdate, which turns it into vertical movement.
    /// </summary>
    void Jump()
    {
        if (OnGround)
        {
            _jumpEn = true;
            _acceleration += Vector3.up * JumpVelocity;

            body.GetComponent<Animation>().Stop();
            body.GetComponent<Animation>().PlayQueued("S_jump2");
            
            jumpTimer = 1f;
        }
    }

    /// <summary>
    /// A block with coins gives only coins; ammo is given only when there are no coins. The block's
    /// sound is started before the generator removes it.
    /// </summary>
    void UseBonusBlock(GameObject go)
    {
        BonusBlock bb = go.GetComponent<BonusBlock>();
        if (bb.Coins > 0)
        {
            AddCoins(bb.Coins);
        }
        else if (bb.Ammo > 0)
        {
            AddAmmo(bb.Ammo);
        }

        AudioSource au = go.GetComponent<AudioSource>();
        if (au != null)
        {
            au.Play();
        }
        _gen.RemoveGameBlock(go);
    }

    public void AddCoins(int val)
    {
        Score += val;
        ScoreText.text = Score.ToString();
    }

    public void AddAmmo(int val)
    {
        Bullets += val;
        BulletsText.text = Bullets.ToString();
        if (Bullets > 0)
        {
            Pulsar pulsar = fireButton.GetComponent<Pulsar>();
            pulsar.Wave = 0.2f;
        }
    }

    /// <summary>
    /// Casts seven rays along +z with length distance * ZWidth (10 * 0.5 = 5 units for ZWidth 0.5).
    /// Two start high at ±XWidth/2, four start low at ±0.6 and ±0.98 XWidth, and one starts at the
    /// centre. The nearest hit whose tag matches wins. A ray stops at the first collider in the
    /// mask, so another object in front hides a matching one behind it.
    /// </summary>
    GameObject DistanceToBlock(string tag, LayerMask mask, out float forward, out float down, float distance = 10f)
    {
        GameObject detectedObject = null;

        v1.x = transform.position.x - XWidth / 2;
        v1.y = transform.position.y + BaseHeight * 0.9f;
        v1.z = transform.position.z;
        v2.x = 0;
        v2.y = 0;
        v2.z = ZWidth / 2;
        distance *= ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, distance, mask))
        {
            if (_hit.collider.tag == tag)
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
            else
            {
                // If the first ray hits a collider with another tag, forward starts at the full
                // length, so only matching hits from the later rays can lower it.
                forward = distance;
            }
        }
        else
        {
            forward = distance;
        }

        v1.x = transform.position.x + XWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit, distance, mask))
        {
            if ((_hit.collider.tag == tag) && (_hit.distance < forward))
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
        }
             
        v1.x = transform.position.x - XWidth * 0.6f;
        v1.y = transform.position.y - BaseHeight / 2f;
        if (Physics.Raycast(v1, v2, out _hit, distance, mask))
        {
            if ((_hit.collider.tag == tag) && (_hit.distance < forward))
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
        }
            
        v1.x = transform.position.x + XWidth * 0.6f;
        if (Physics.Raycast(v1, v2, out _hit, distance, mask))
        {
            if ((_hit.collider.tag == tag) && (_hit.distance < forward))
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
        }
        
        v1.x = transform.position.x - XWidth * 0.98f;
        if (Physics.Raycast(v1, v2, out _hit, distance, mask))
        {
            if ((_hit.collider.tag == tag) && (_hit.distance < forward))
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
        }
        
        v1.x = transform.position.x + XWidth * 0.98f;
        if (Physics.Raycast(v1, v2, out _hit, distance, mask))
        {
            if ((_hit.collider.tag == tag) && (_hit.distance < forward))
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
        }
     
        if (Physics.Raycast(transform.position, v2, out _hit, distance, mask))
        {
            if ((_hit.collider.tag == tag) && (_hit.distance < forward))
            {
                forward = _hit.distance;
                detectedObject = _hit.collider.gameObject;
            }
        }
  

        // The downward ray reports its hit only when the tag matches. Its object replaces the
        // forward one only if it is nearer; otherwise down is set to BaseHeight * 10, a value
        // large enough to fail the callers' checks.
        v2.x = 0;
        v2.y = -BaseHeight / 2f;
        v2.z = 0;
        if (Physics.Raycast(transform.position, v2, out _hit, BaseHeight * 10, mask))
        {
            if (_hit.collider.tag == tag)
            {
                down = _hit.distance;
                if (down < forward)
                {
                    detectedObject = _hit.collider.gameObject;
                }
            }
            else
            {
                down = BaseHeight * 10;
            }
        }
        else
        {
            down = BaseHeight * 10;
        }
        return detectedObject;
    }

    // Update is called once per frame
    void Update()
    {
        // While the game is paused or lost, all probing, input and movement are skipped.
        if (ZALVITIA.Constants.GamePaused())
        {
            return;
        }

        if (!PhysicsActive || !_gen.Ready)
        {
            return;
        }

        if (!_gen.Ready)
        {
            return;
        }

        // Penalty decays one point each PenaltyTime seconds. Example: with 3 points and
        // PenaltyTime 10, the penalty falls to 0 after 30 seconds; with 0 points the timer is left
        // below zero and stops.
        if (penaltyTimer > 0)
        {
            penaltyTimer -= Time.deltaTime;
            if (penaltyTimer <= 0 && currentPenalty > 0)
            {
                currentPenalty--;
                penaltyTimer = PenaltyTime;

                if (FatherObject)
                {
                    FatherObject.SetProgress(currentPenalty);
                }
                else
                {
                    UnityEngine.Debug.LogError("I'm your father, Luke!");
                }
            }
        }

        // Two downward rays, at the front and back edges z ± ZWidth/2, with no mask and no length
        // limit. The second is cast only when the first misses, so _hit holds whichever ray hit.
        v1.x = transform.position.x;
        v1.y = transform.position.y;
        v1.z = transform.position.z + ZWidth / 2f;
        v2.x = 0;
        v2.y = -BaseHeight / 2f;
        v2.z = 0;
        v3.x = transform.position.x;
        v3.y = transform.position.y;
        v3.z = transform.position.z - ZWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit) || Physics.Raycast(v3, v2, out _hit))
        {
            int prevPos = -1;
            if (_hit.collider.tag == "Levelbase")
            {
                currentBlock = _hit.collider.GetComponent<BaseLevel>();
                prevPos = currentBlock.Offset;
                debugLine = "Level base ";
            }
            else if ((_hit.collider.GetComponentInParent<BaseLevel>() != null) && (_hit.collider.GetComponentInParent<BaseLevel>().tag == "Levelbase"))
            {
                currentBlock = _hit.collider.GetComponentInParent<BaseLevel>();
                prevPos = currentBlock.Offset;
                debugLine = "Sub level base ";
            }
            else
            {
                currentBlock = null;
                debugLine = "no level base ";
            }

            if (currentBlock != null)
            {
                if (currentBlock.GoThrough)
                {
                    debugLine += " F";
                }
                if (currentBlock.GoLeft)
                {
                    debugLine += " L";
                }
                if (currentBlock.GoRight)
                {
                    debugLine += " R";
                }
            }

            _distanceToGround = _hit.distance;
            
            // prevPos is -1 when the hit is not a Levelbase. Then the distance is forced large so
            // FixedUpdate applies gravity. Otherwise reaching a higher Offset adds ForceAdd: 0.1
            // becomes 0.102.
            if (prevPos >= 0)
            {
                if (Position < prevPos)
                {
                    Position = prevPos;
                    BaseForce += ForceAdd;
                }
            }
            else
            {
                _distanceToGround = BaseHeight * 10f;
            }
        }
        else
        {
            _distanceToGround = BaseHeight * 10f;
            // With no collider at all below either edge, the run is lost.
            Loose("No ground!");
        }

        /************ BONUS BLOCKS CHECK *********************************/
        float bbf;
        float bbd;
        GameObject bb = DistanceToBlock("Bonusblock", BonusLayerMask, out bbf, out bbd);
        if (bb != null)
        {
            // A bonus is collected once it is within ZWidth ahead or BaseHeight below.
            if (bbf <= ZWidth || bbd <= BaseHeight)
            {
                UseBonusBlock(bb);
            }
        }

        /************ LOOSE BLOCKS CHECK *********************************/
        GameObject lb = DistanceToBlock("Looseblock", BlocksLayerMask, out _distanceToLs, out _distanceToLsY);
        // The forward and downward checks can both call MayBeLoose in one frame; the block's
        // zeroed penalty keeps the second call from adding points.
        if (_distanceToLs <= ZWidth)
        {
            MayBeLoose(lb.GetComponent<LooseBlock>(), "Distance to looseblock " + _distanceToLs);
        }

        if (_distanceToLsY <= BaseHeight)
        {
            MayBeLoose(lb.GetComponent<LooseBlock>(), "Height to looseblock " + _distanceToLsY);
        }
        
        /************ LEVEL BORDER CHECK *********************************/
        v1.x = transform.position.x;
        v1.y = transform.position.y + BaseHeight * 0.4f;
        v1.z = transform.position.z + ZWidth / 2f;
        v2.x = XWidth;
        v2.y = 0;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            _distanceToRight = _hit.distance;
        }
        else
        {
            _distanceToRight = ZWidth * 10;
        }

        
        v1.z = transform.position.z - ZWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }
        
        v1.z = transform.position.z + ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }
        
        v1.z = transform.position.z - ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }

        v1.z = transform.position.z + ZWidth / 2f;
        v1.y = transform.position.y - BaseHeight * 0.4f;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }
        
        v1.z = transform.position.z - ZWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }
      
        v1.z = transform.position.z + ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }
        
        v1.z = transform.position.z - ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToRight)
            {
                _distanceToRight = _hit.distance;
            }
        }

        v1.y = transform.position.y + BaseHeight * 0.4f;
        v1.z = transform.position.z + ZWidth / 2f;
        // Flipping only v2.x reuses the same origins for the left side.
        v2.x = -XWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            _distanceToLeft = _hit.distance;
        }
        else
        {
            _distanceToLeft = ZWidth * 10;
        }

        v1.z = transform.position.z - ZWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }
       
        v1.z = transform.position.z + ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }
        
        v1.z = transform.position.z - ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }

        v1.y = transform.position.y - BaseHeight * 0.4f;
        v1.z = transform.position.z + ZWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }

        v1.z = transform.position.z - ZWidth / 2f;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }
        
        v1.z = transform.position.z + ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }
        
        v1.z = transform.position.z - ZWidth;
        if (Physics.Raycast(v1, v2, out _hit, ZWidth * 10, LevelLayerMask))
        {
            if (_hit.distance < _distanceToLeft)
            {
                _distanceToLeft = _hit.distance;
            }
        }

        // Loose may have been called above in this frame, so movement and input stop here.
        if (!PhysicsActive)
        {
            return;
        }

        // On the ground, vertical acceleration is dropped so landing ends the jump impulse.
        if (_acceleration != Vector3.zero && OnGround)
        {
            _acceleration = new Vector3(_acceleration.x, 0, _acceleration.z);
        }

        if (_jumpEn && !OnGround)
        {
            _jumpEn = !_jumpEn;
        }

        /************ TEST INPUT **************************/
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || _jumpEn)
        {
            if (OnGround)
            {
                Jump();
            }
        }

        if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            Slide(RoadWidth);
        }

        if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Slide(-RoadWidth);
        }

        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            Roll();
        }


        if (Input.GetKeyDown(KeyCode.Space))
        {
            Fire();
        }

        // The forward component is refreshed from BaseForce each frame, so speed increases from
        // new blocks take effect on the next frame.
        _force = new Vector3(_force.x, _force.y, BaseForce);

        
        // After a slide, a wall closer than XWidth pushes the lane target one RoadWidth back, away
        // from that wall.
        if (InSlide)
        {
            if (_distanceToLeft < XWidth)
            {
                CRoad += RoadWidth;
                InSlide = false;
            }
            
            if (_distanceToRight < XWidth)
            {
                CRoad -= RoadWidth;
                InSlide = false;
            }
        }
        
        // Clamping keeps the lane target within the outer roads, whatever Slide or the wall bounce
        // produced.
        if (CRoad < LeftRoad)
        {
            CRoad = LeftRoad;
            UnityEngine.Debug.Log("Collide with left border");
        }

        if (CRoad > RightRoad)
        {
            CRoad = RightRoad;
            UnityEngine.Debug.Log("Collide with right border");
        }

        if (currentBlock != null)
        {
            turnLeftButton.SetActive(currentBlock.GoLeft);
            turnRightButton.SetActive(currentBlock.GoRight);
        }

        // Moves a fraction SidewaysSpeed * deltaTime of the way toward the lane each frame; at 60
        // fps with speed 10 that is about a sixth of the gap.
        transform.position = Vector3.Lerp(transform.position,
           new Vector3(
           CRoad,
           transform.position.y,
           transform.position.z
           ),
           Time.deltaTime * SidewaysSpeed
        );

        transform.rotation = Quaternion.Lerp(transform.rotation,
           Quaternion.LookRotation(-Vector3.forward, Vector3.up),
           Time.deltaTime * SidewaysSpeed
        );

        FatherObject.transform.localPosition = Vector3.Lerp(FatherObject.transform.localPosition,
          new Vector3(
          fatherOffset,
          FatherObject.transform.localPosition.y,
          FatherObject.transform.localPosition.z
          ),
          Time.deltaTime * SidewaysSpeed
         );

        // Jump acceleration decays by about 3 percent per frame at 60 fps (1.8 / 60).
        _acceleration = Vector3.Lerp(_acceleration, Vector3.zero, Time.deltaTime * 1.8f);

        // Ground closer than BaseHeight lifts the player so the gap equals BaseHeight: a gap of
        // 0.8 with BaseHeight 1 raises y by 0.2.
        if (_distanceToGround + _force.y < BaseHeight)
        {
            transform.position = new Vector3(transform.position.x,
                transform.position.y - (_distanceToGround - BaseHeight),
                transform.position.z
            );
        }

        // When the roll ends in the air, height snaps back to OHeight at once; on the ground the
        // TmpHeight branch below eases it back instead.
        if (_timeleftRoll > 0)
        {
            _timeleftRoll -= Time.deltaTime;
            if (_timeleftRoll <= 0)
            {
                IsRolling = false;
                if (!OnGround)
                {
                    BaseHeight = OHeight;
                }


                body.GetComponent<Animation>().CrossFade("S_Run");
                body.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            }
        }

        if (fireTimer > 0)
        {
            fireTimer -= Time.deltaTime;
            if (fireTimer <= 0)
            {
                body.GetComponent<Animation>().CrossFade("S_Run");
                body.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            }
        }

        if (jumpTimer > 0)
        {
            jumpTimer -= Time.deltaTime;
            if (jumpTimer <= 0)
            {
                body.GetComponent<Animation>().CrossFade("S_Run");
                body.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            }
        }

        // Height shrinks toward RollHeight 1.8 times faster than it recovers, so the roll lowers
        // the player quickly and the rise afterwards is gentler.
        if (IsRolling)
        {
            TmpHeight = OHeight;
            BaseHeight = Mathf.Lerp(BaseHeight,
                RollHeight,
                Time.deltaTime * (RollSwipeT * 1.8f)
            );
        }
        else if (TmpHeight != 0)
        {
            BaseHeight = Mathf.Lerp(
                BaseHeight,
                OHeight,
                Time.deltaTime * RollSwipeT
                );
        }


        // Swipe input calls the same actions as the keyboard keys above.
        switch (SwipeManager.swipeDirection)
        {
            case Swipe.Up:
                Jump();
                break;
            case Swipe.Down:
                Roll();
                break;
            case Swipe.Right:
                Slide(RoadWidth);
                break;
            case Swipe.Left:
                Slide(-RoadWidth);
                break;
            case Swipe.None:
                break;
        }
    }

    void FixedUpdate()
    {
        if (ZALVITIA.Constants.GamePaused())
        {
            return;
        }

        // While the run is lost, the generator's speed is held at zero on each step.
        if (!PhysicsActive)
        {
            _gen.Speed.x = _gen.Speed.y = _gen.Speed.z = 0;
            return;
        }

        TicketsText.text = Tickets.ToString();
        BulletsText.text = Bullets.ToString();
        PlaceText.text = (Place + 1).ToString();

        // Once the intro clip ends, the looping track takes over for the rest of the run.
        if (!audioSource.isPlaying)
        {
            audioSource.clip = MusicLoop;
            audioSource.loop = true;
            audioSource.Play();
        }

        _gen.playerCoordinates = transform.position;
        _gen.playerDirection = currentDirection;

        // A gap more than 0.1 above BaseHeight counts as airborne, and gravity builds up in
        // _force.y; landing resets it to zero.
        if (_distanceToGround > BaseHeight + 0.1)
        {
            _force = new Vector3(_force.x, _force.y - GroundStr / 6f / 1000f, _force.z);
            OnGround = false;
        }
        else
        {
            _force = new Vector3(_force.x, 0, _force.z);
            OnGround = true;
        }

        // Dropping below -BaseHeight ends the run, which covers falling through gaps.
        if (transform.position.y < -BaseHeight)
        {
            Loose("You fall to undeground");
        }

        Vector3 a = _force + _acceleration;

        if (!_gen.IsRotating() && currentBlock != null)
        {
            if (currentDirection == PlayerDirection.FrontZ || currentDirection == PlayerDirection.BackwardZ)
            {
                a.x += currentBlock.transform.position.x * Time.deltaTime;
            }
            else if (currentDirection == PlayerDirection.FrontX || currentDirection == PlayerDirection.BackwardX)
            {
                a.x += currentBlock.transform.position.x * Time.deltaTime;
            }
        }

        // A third of the forward step counts as distance: BaseForce 0.1 with no acceleration adds
        // about 0.033 per step.
        Distance += a.z/3;
        DistanceText.text = ((int)Distance).ToString();

        _gen.Speed = a;
        // The full vector goes to the generator, and z is then removed so the player itself never
        // moves forward. Example: a.z 0.1 over a 0.02 s step shows Speed 5.
        Speed = a.z / Time.deltaTime;
        a.z = 0;
        transform.position += a;

        if (currentBlock != null)
        {
            bool road = IsRoadCross();

            // A pending turn is carried out only at a crossing whose block faces +z, while no
            // rotation is running, and only if the block allows that side; the flag is cleared
            // after the turn.
            if (road && -playerForward == currentBlock.transform.forward && !_gen.IsRotating())
            {
                if (LeftTurn && currentBlock.GoLeft)
                {
                    currentDirection--;
                    if ((int)currentDirection < 0)
                    {
                        currentDirection = PlayerDirection.BackwardX;
                    }
                    _gen.RotateWorld(currentDirection);
                    LeftTurn = false;
                }
                else if (RightTurn && currentBlock.GoRight)
                {
                    currentDirection++;
                    if ((int)currentDirection >= 4)
                    {
                        currentDirection = PlayerDirection.FrontZ;
                    }
                    _gen.RotateWorld(currentDirection);
                    RightTurn = false;
                }
            }
        }
    }

    /// <summary>
    /// Matches the bought-boots string against six colour names and applies that material. An
    /// unknown string, or no object tagged Boots, leaves the boots unchanged.
    /// </summary>
    public void InitPurchases(){
        string boots = ZALVITIA.Constants.getBoughtBoots();
		GameObject bootsObject = GameObject.FindGameObjectWithTag("Boots");
		if(bootsObject != null){
			SkinnedMeshRenderer bootsMeshRenderer = bootsObject.GetComponent<SkinnedMeshRenderer>();
			if(boots.Equals("GREEN")){
				bootsMeshRenderer.material = greenBoots;
			}
			else if(boots.Equals("BLUE")){
				bootsMeshRenderer.material = blueBoots;
			}
			else if(boots.Equals("RED")){
				bootsMeshRenderer.material = redBoots;
			}
			else if(boots.Equals("PURPLE")){
				bootsMeshRenderer.material = purpleBoots;
			}
			else if(boots.Equals("YELLOW")){
				bootsMeshRenderer.material = yellowBoots;
			}
			else if(boots.Equals("BLACK")){
				bootsMeshRenderer.material = blackBoots;
			}
			
		}
    }
}
