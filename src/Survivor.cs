/*
 * Runs a physics-driven 2D player character: Move, Stop and Action take input and route it by a
 * coarse State, while an integer moveType tells Update how to translate the transform each frame
 * and LateUpdate scrolls the camera transform through active camera areas. Multi-step moves such
 * as box climbs, ladder edges, landing, trap and lever use, hiding and lighting a match start an
 * animation, and Spine events in OnEvent and OnMatchEvent finish them. When they finish, the
 * character returns to walking or standing depending on the last direction kept in
 * currentMoveType. Trigger and collision callbacks record nearby objects in shared flags
 * (canClimb, climbType, canHold, holdType, holdObject, isElevator) that the input handlers read
 * later. SetManager must run before input arrives, because it binds the animation event handlers
 * and the GameManager that SetBreathe reports to.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Survivor : Context
{
    /// <summary>
    /// Coarse mode of the character. Move and Stop dispatch on it, and Update skips all movement in
    /// Appear, Clear and Die. Climb and Action mean a non-looping animation is playing: input is
    /// only recorded until one of its events moves the character on.
    /// </summary>
    private enum State
    {
        Wait,
        Appear, 
        Stand,
        Walk,
        Hold,
        Hide,
        HideWalk, 
        Ladder,
        Climb,
        Crawl,
        Drop,
        Match, 
        Elevator, 
        Clear, 
        Die, 
        Action, 
    }

    /// <summary>
    /// Speeds in units per second; Transfer multiplies them by Time.deltaTime. PushSpd serves both
    /// push kinds, and PullSpd is applied along the local left axis, so a pull travels backwards
    /// relative to facing.
    /// </summary>
    public float WalkSpd;
    public float HideSpd;
    public float PushSpd;
    public float PullSpd;
    public float CrawlSpd;
    public float LadderSpd;

    /// <summary>
    /// Layer names that UpdateLayer assigns to the collider's GameObject. Only State.Hide gets the
    /// hide layer; every other state, including HideWalk, gets the default one.
    /// </summary>
    private const string HIDE_LAYER_NAME = "HidePlayer";
    private const string DEFAULT_LAYER_NAME = "Player";

    #region Field
    private GameManager gameMgr;
    private GameObject stage;
    private Transform cam;
    private SoundManager soundMgr;
    /// <summary>
    /// These cached fields share their names with members inherited from Component and hide them,
    /// so every use below reads the values set in Awake.
    /// </summary>
    private Transform transform;
    private SkeletonAnimation animation;
    private PolygonCollider2D collider;
    private Rigidbody2D rigidbody;

    /// <summary>
    /// A held box or trap is re-parented under this object in Hold so it moves with the character;
    /// Release and Leave put it back under stage.
    /// </summary>
    public GameObject holdPoint;
    /// <summary>
    /// Separate skeleton for the match flame; its events go to OnMatchEvent instead of OnEvent.
    /// </summary>
    public SkeletonAnimation matchAnimation;

    /// <summary>
    /// Fine-grained movement code that Update switches on to choose direction, speed and breath
    /// rate. Input handlers, trigger callbacks and animation events all overwrite it, so the last
    /// writer wins.
    /// </summary>
    private int moveType = ACTION_STAND;

    // Appear
    private Context.AppearType appearType; 
    /// <summary>
    /// Target position for the walk-in during Appear and the walk-out during Clear. It also holds
    /// the continue location passed to GameData.
    /// </summary>
    private Vector3 appearLoc; 
    #region Walk
    /// <summary>
    /// Holds ACTION_MOVE_LEFT or ACTION_MOVE_RIGHT and is written only by Direction. It is compared
    /// with holdDirection before holding, climbing a box or starting a crawl.
    /// </summary>
    private int characterDirection;
    /// <summary>
    /// The last speed given to Transfer. LateUpdate reuses it so the camera scrolls at the same
    /// speed as the current motion.
    /// </summary>
    private float characterSpeed;
    #endregion
    #region Climb
    // Commom Character
    private int characterHeight = 0;
    /// <summary>
    /// climbHeight is the step height of the last Box trigger entered, and characterHeight is the
    /// step the character stands on. BoxClimb uses their difference to choose the climb, Land
    /// resets characterHeight to 0, and a box landing copies the box's height into it.
    /// </summary>
    private int climbHeight = 0;

    /// <summary>
    /// True while something holdable is in range. holdDirection records the side it lies on, and
    /// Hold and Stand require the character to face that side.
    /// </summary>
    private bool canHold = false;
    private int holdDirection;

    private bool canClimb = false;
    /// <summary>
    /// CLIMB_BOX and CLIMB_CRAWL come from a box trigger, and the ladder codes come from ladder
    /// triggers. BoxClimb replaces CLIMB_BOX with CLIMB_LOW, CLIMB_HIGH or CLIMB_JUMP, and the
    /// climb's End event reads that value to raise characterHeight. After that, Climb falls to its
    /// default branch until a new trigger resets the value.
    /// </summary>
    private int climbType = -1;
    private const int CLIMB_BOX = 0;
    private const int CLIMB_JUMP = 1;
    private const int CLIMB_HIGH = 2;
    private const int CLIMB_LOW = 3;
    private const int CLIMB_CRAWL = 10;
    private const int CLIMB_LADDER = 20;
    private const int CLIMB_LADDER_TOP = 21;

    private int climbCoefficientType;
    /// <summary>
    /// Upward speeds for ACTION_MOVE_CLIMB_UP, indexed by climbCoefficientType (height difference
    /// minus 1). A two-step climb uses index 1 and rises at 0.77 units per second.
    /// </summary>
    private float[] climbCoefficient = { 0.58f, 0.77f, 0.86f };

    /// <summary>
    /// The pushable box or moveable trap currently registered. It is non-null from trigger entry
    /// until Leave or a trigger exit clears it, and Release keeps it so the object can be grabbed
    /// again.
    /// </summary>
    private HoldObject holdObject;
    /// <summary>
    /// True while touching a collider tagged Edge. LadderClimb refuses to start while it is set.
    /// </summary>
    private bool isLadderEdge = false;
    #endregion
    #region Hold
    /// <summary>
    /// Chooses what Hold does, and 0 means nothing is registered. Trigger entries set it, and
    /// leaving a lock-and-unlock trap resets it to 0.
    /// </summary>
    private int holdType = 0;
    private const int HOLD_PUSHONLY = 1;
    private const int HOLD_PUSHANDPULL = 2;
    private const int HOLD_ACTION_TRAP = 3;
    private const int HOLD_ACTION_SIDEWALL = 4;
    private const int HOLD_LEVER_SWITCH = 5;
    private const int HOLD_LEVER_LEVER = 6;
    /// <summary>
    /// Chooses which looping clip MoveHoldSound starts or stops.
    /// </summary>
    private int holdSoundType;
    private const int HOLD_SOUND_BOX = 0;
    private const int HOLD_SOUND_TRAP = 1;
    /// <summary>
    /// Set when a match is struck and cleared by the Light_Match event. While it is set, MoveMatch
    /// and StopMatch ignore input, so the strike animation cannot be cut short.
    /// </summary>
    private bool isLightOn = false;
    /// <summary>
    /// Targets used by animation events. A Trap, SideWall or Lever event dereferences these, so the
    /// matching trigger must have set them before the animation starts.
    /// </summary>
    private Trap holdTrap = null;
    private SideWall holdSideWall = null;
    private Lever holdLever = null;
    #endregion
    #region Elevator
    /// <summary>
    /// Elevator from the last Elevator trigger. While isElevator is true, up and down input goes to
    /// it and Drop is suppressed.
    /// </summary>
    private Elevator elevator;
    private bool isElevator = false;
    #endregion
    #region Continue
    /// <summary>
    /// X position of the ladder trigger; LadderClimb snaps the character onto it.
    /// </summary>
    private float ladderLocX;
    /// <summary>
    /// Breath level kept between 0 and 1 by SetBreathe. Going above 1 forces the character out of
    /// hiding.
    /// </summary>
    private float breatheCnt;
    /// <summary>
    /// Last direction requested by input. Stop resets it to ACTION_STAND, and the end-of-animation
    /// handlers read it to choose between walking on and standing.
    /// </summary>
    private int currentMoveType;
    private int continueIdx;
    /// <summary>
    /// True only when SetManager took the fresh-start branch. Appear does nothing otherwise.
    /// </summary>
    private bool isAppear;
    #endregion
    /// <summary>
    /// Keys must match the names of camera-area trigger objects, because OnTriggerEnter2D and
    /// OnTriggerExit2D index this dictionary by collider.name. Assigning through the indexer adds
    /// an entry for any other name. LateUpdate scrolls the camera for each entry that is true.
    /// </summary>
    private Dictionary<string, bool> cameraStatusDic = new Dictionary<string, bool>
    {
        { "Area_Left", false },
        { "Area_Right", false },
        { "Area_Up", false },
        { "Area_Down", false },
    };
    private State state;
    /// <summary>
    /// Scratch vector reused by UpdatePositionCamera to modify the camera's local position.
    /// </summary>
    private Vector3 newLocalPos;
#endregion
    #region Initialize
    /// <summary>
    /// Called just before instantiate
    /// </summary>
    private void Awake()
    {
        transform = GetComponent<Transform>();
        animation = GetComponent<SkeletonAnimation>();
        // The polygon collider is taken from a child, so trigger toggling and layer swapping act
        // on that child's GameObject rather than on this one.
        collider = GetComponentInChildren<PolygonCollider2D>();
        rigidbody = GetComponent<Rigidbody2D>();
        soundMgr = SoundManager.Instance;
    }
    /// <summary>
    /// Called instantiated
    /// </summary>
    /// <param name="map"></param>
    /// <param name="startPoint"></param>
    public void SetManager(GameManager mgr, GameObject map, StartPoint startPoint)
    {
        // The GameManager's own transform serves as the camera that InitializeCameraPosition and
        // UpdatePositionCamera move.
        cam = mgr.transform;
        // A positive continue point resumes at the saved location, standing at once with physics
        // awake. Otherwise the character starts from the StartPoint in Wait with its rigidbody
        // asleep, until Appear lets it walk in.
        if (GameData.Instance.GetContinuePoint() > 0)
        {
            isAppear = false;
            appearLoc = GameData.Instance.GetContinueLocation();
            InitializeCameraPosition(appearLoc);
            animation.state.Event += OnEvent;
            matchAnimation.state.Event += OnMatchEvent;
            gameMgr = mgr;
            // SetBreathe(0) adds nothing and only pushes the current breatheCnt to the
            // GameManager, so it must come after gameMgr is assigned.
            SetBreathe(0);
            continueIdx = GameData.Instance.GetContinuePoint();

            stage = map;
            rigidbody.WakeUp();
            transform.localPosition = new Vector3(appearLoc.x, appearLoc.y, appearLoc.z);
            // Stand sets state to Stand, which is why a later Appear call changes nothing on this
            // path.
            AdjustZAxis();
            Stand();
        }
        else
        {
            isAppear = true;
            appearType = startPoint.appearType;
            appearLoc = startPoint.transform.localPosition;
            InitializeCameraPosition(appearLoc);
            animation.state.Event += OnEvent;
            matchAnimation.state.Event += OnMatchEvent;
            gameMgr = mgr;
            SetBreathe(0);
            continueIdx = 0;

            stage = map;
            state = State.Wait;
            // Sleeping the body keeps gravity from moving the character before the walk-in
            // finishes. Update's Appear branch wakes it again.
            rigidbody.Sleep();

            // Left and Right start one unit beside the start point, facing inward with the walk
            // animation, so Update can walk them to appearLoc. Door keeps the exact position, and
            // Drop starts one unit above it. Update's Appear branch only moves Left and Right.
            switch (appearType)
            {
                case Context.AppearType.Door:
                    transform.localPosition = new Vector3(appearLoc.x, appearLoc.y, appearLoc.z);
                    break;
                case Context.AppearType.Left:
                    Direction(ACTION_MOVE_RIGHT);
                    transform.localPosition = new Vector3(appearLoc.x - 1, appearLoc.y, appearLoc.z);
                    Walk("Walk");
                    break;
                case Context.AppearType.Right:
                    Direction(ACTION_MOVE_LEFT);
                    transform.localPosition = new Vector3(appearLoc.x + 1, appearLoc.y, appearLoc.z);
                    Walk("Walk");
                    break;
                case Context.AppearType.Drop:
                    transform.localPosition = new Vector3(appearLoc.x, appearLoc.y + 1, appearLoc.z);
                    break;
            }
        }
    }
    /// <summary>
    /// Turns the waiting fresh-start character into State.Appear, which Update then drives.
    /// </summary>
    public void Appear()
    {
        if (isAppear)
        {
            state = State.Appear;
        }
    }
    #endregion
    #region Event
    /// <summary>
    /// Keys on the playing animation's name and then on the event's name, both compared against the
    /// names this class assigns. Crawl_Ready, Crawl_Stand, Climb_Ladder_Stand, Climb_Ladder_Down
    /// and Die react to any event on their track, not to one named event.
    /// </summary>
    private void OnEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        switch (entry.ToString())    
        {
            #region Walk
            case "Walk":
                switch(e.Data.ToString())
                {
                    case "Sound_Walk":
                        soundMgr.PlayEffectSound("Survivor_Step_Foot");
                        break; 
                }
                break;
            #endregion
            #region Climb
            case "Climb_High":
            case "Climb_Middle":
            case "Climb_Low":
                switch (e.Data.ToString())
                {
                    // X starts the sideways slide of the climb at 0.7 units per second, and Y
                    // switches to rising at the climbCoefficient speed. Update performs both with
                    // gravity off.
                    case "X":
                        moveType = ACTION_MOVE_CLIMB_SLIDE;
                        break;
                    case "Y":
                        moveType = ACTION_MOVE_CLIMB_UP;
                        break;
                    // Adds the climbed steps to characterHeight. For example, climbHeight 3 and
                    // characterHeight 1 chose CLIMB_HIGH, which adds 2 here and leaves
                    // characterHeight equal to the box's height of 3.
                    case "End":
                        switch (climbType)
                        {
                            case CLIMB_JUMP:
                                characterHeight += 3;
                                break;
                            case CLIMB_HIGH:
                                characterHeight += 2;
                                break;
                            case CLIMB_LOW:
                                characterHeight += 1;
                                break;
                        }
                        EndBoxClimb();
                        break;
                }
                break;
            // Switches to the looping Crawl animation frozen at timeScale 0. MoveCrawl unfreezes
            // it when a direction is pressed.
            case "Crawl_Ready":
                state = State.Crawl;
                moveType = ACTION_MOVE_CRAWL_STOP;
                animation.loop = true;
                animation.AnimationName = "Crawl";
                animation.timeScale = 0f;
                break;
            case "Crawl_Stand":
                Stand();
                break;
            case "Climb_Ladder":
                switch (e.Data.ToString())
                {
                    case "Sound_Clime_Ladder":
                        soundMgr.PlayEffectSound("Survivor_Step_Ladder");
                        break;
                }
                break;
            // Finishes climbing off a ladder top. The collider becomes solid again after being a
            // trigger during the edge move, and climbType becomes CLIMB_LADDER_TOP so that
            // pressing down starts LadderDown.
            case "Climb_Ladder_Stand":
                collider.isTrigger = false;
                Stand();
                canClimb = true;
                climbType = CLIMB_LADDER_TOP;
                break;
            case "Climb_Ladder_Down":
                state = State.Ladder;
                collider.isTrigger = false;
                animation.loop = true; 
                animation.AnimationName = "Climb_Ladder"; 
                // If down is still held when the descent animation ends, the character keeps
                // climbing down. Otherwise it waits paused on the ladder.
                switch (currentMoveType) 
                { 
                    case ACTION_MOVE_DOWN:
                        animation.timeScale = 1f;
                        moveType = ACTION_MOVE_LADDER_DOWN;
                        break; 
                    default:
                        animation.timeScale = 0f;
                        moveType = ACTION_MOVE_LADDER_STOP;
                        break; 
                } 
                break;
            #endregion
            #region Match
            case "Light_Match":
                switch (e.Data.ToString()) 
                { 
                    // The Light_Match event lights the flame and clears isLightOn. That unlocks
                    // StopMatch, so the End event can then choose between Walk_Light and
                    // Stand_Light.
                    case "Light_Match": 
                        matchAnimation.AnimationName = "Lighting";
                        isLightOn = false; 
                        break; 
                    case "Sound_Match":
                        soundMgr.PlayEffectSound("Survivor_Match_Use");
                        break; 
                    case "End": 
                        StopMatch(); 
                        break; 
                } 
                break;
            #endregion
            case "Hide": 
                switch (e.Data.ToString())
                {
                    case "Sound_Hide":
                        soundMgr.PlayEffectSound("Survivor_Hide_Breathin");
                        soundMgr.LoopEffectSound("Survivor_Hide_HeartBeat");
                        break; 
                    // Running StopHide on End lets a direction held during the Hide animation turn
                    // straight into hide-walking.
                    case "End":
                        StopHide();
                        break; 
                }
                break;
            case "Land": 
                switch (e.Data.ToString())
                {
                    case "End":
                        // After landing, a held direction resumes walking with gravity restored to
                        // 1. Otherwise Stand does the same reset.
                        switch (currentMoveType)
                        {
                            case ACTION_MOVE_LEFT:
                                state = State.Walk;
                                rigidbody.gravityScale = 1; 
                                Direction(ACTION_MOVE_LEFT);
                                Walk("Walk");
                                moveType = ACTION_MOVE_LEFT; 
                                break; 
                            case ACTION_MOVE_RIGHT:
                                state = State.Walk;
                                rigidbody.gravityScale = 1;
                                Direction(ACTION_MOVE_RIGHT);
                                Walk("Walk");
                                moveType = ACTION_MOVE_RIGHT; 
                                break; 
                            default:
                                Stand();
                                break;
                        }
                        break;
                }
                break;
            case "Die": 
                gameMgr.GameOver();
                break;
            #region Action
            // The trap changes state on the Control_Trap frame rather than when the input arrived.
            // Both trap animations return to Stand on End.
            case "Trap_Open": 
                switch (e.Data.ToString())
                {
                    case "Control_Trap":
                        holdTrap.Unlock();
                        break; 
                    case "Sound_Control_Trap":
                        soundMgr.PlayEffectSound("Effect_Trap_Catch");
                        break; 
                    case "End":
                        Stand();
                        break; 
                }
                break;
            case "Trap_Close": 
                switch (e.Data.ToString())
                {
                    case "Control_Trap": 
                        holdTrap.Lock();
                        break; 
                    case "Sound_Control_Trap":
                        soundMgr.PlayEffectSound("Effect_Trap_Catch");
                        break; 
                    case "End":
                        Stand();
                        break; 
                }
                break;
            case "Lever_Up": 
                switch (e.Data.ToString())
                {
                    case "Control_Lever": 
                        holdLever.Up();
                        break; 
                    case "Sound_Lever":
                        soundMgr.PlayEffectSound("Effect_Lever");
                        break; 
                    case "End":
                        Stand();
                        break; 
                }
                break;
            case "Lever_Down": 
                switch (e.Data.ToString()) 
                { 
                    case "Control_Lever": 
                        holdLever.Down();
                        // Only lowering a lever is reported to the GameManager; Lever_Up does not
                        // report.
                        gameMgr.SetLever(holdLever, true);
                        break; 
                    case "Sound_Lever":
                        soundMgr.PlayEffectSound("Effect_Lever"); 
                        break; 
                    case "End": 
                        soundMgr.PlayEffectSound("Effect_DoorControl");
                        Stand();
                        break; 
                } 
                break;
            case "Control_Switch": 
                switch (e.Data.ToString()) 
                { 
                    case "Control_Switch":
                        // Toggles the switch according to its current isOpen. Only the opening
                        // direction is reported to the GameManager.
                        if (holdLever.isOpen)
                        {
                            holdLever.Close(true);
                        }
                        else
                        {
                            holdLever.Open(true);
                            gameMgr.SetLever(holdLever, true);
                        }
                        break; 
                    case "Sound_Switch":
                        soundMgr.PlayEffectSound("Effect_Switch");
                        break; 
                    case "End":
                        Stand();
                        break; 
                } 
                break;
            case "Push_WeakColumn": 
                switch (e.Data.ToString()) 
                { 
                    case "Push_Column": 
                        // After the push, holdSideWall stays null until another SideWall trigger
                        // sets it.
                        holdSideWall.Push();
                        holdSideWall = null;
                        break; 
                    case "End":
                        Stand();
                        break; 
                } 
                break;
            #endregion
        }
    }
    private void OnMatchEvent(Spine.TrackEntry entry, Spine.Event e) 
    { 
        switch (entry.ToString()) 
        { 
            case "Lighting": 
                switch (e.Data.ToString()) 
                { 
                    case "End": 
                        // The flame returns to its default animation even when the character is
                        // dead; only the body's state change is skipped in that case.
                        matchAnimation.AnimationName = "Lighting_Default";
                        if (state == State.Die)
                        {
                            return;
                        }
                        switch (currentMoveType)
                        {
                            case ACTION_MOVE_LEFT:
                                state = State.Walk;
                                Direction(ACTION_MOVE_LEFT);
                                Walk("Walk");
                                moveType = ACTION_MOVE_LEFT; 
                                break; 
                            case ACTION_MOVE_RIGHT: 
                                state = State.Walk;
                                Direction(ACTION_MOVE_RIGHT);
                                Walk("Walk");
                                moveType = ACTION_MOVE_RIGHT; 
                                break; 
                            default:
                                Stand();
                                break; 
                        } 
                        break; 
                } 
                break; 
        } 
    }
    #endregion
    #region Update
    public bool IsHide()
    {
        // Collision handlers use this to ignore zombie contact while hiding.
        return state == State.Hide || state == State.HideWalk;
    }
    private void UpdateLayer()
    {
        // Runs every Update, so the layer is only assigned when it differs from the one wanted.
        switch (state)
        {
            case State.Hide:
                if (collider.gameObject.layer != LayerMask.NameToLayer(HIDE_LAYER_NAME))
                {
                    collider.gameObject.layer = LayerMask.NameToLayer(HIDE_LAYER_NAME);
                }
                break;
            default:
                if (collider.gameObject.layer != LayerMask.NameToLayer(DEFAULT_LAYER_NAME))
                {
                    collider.gameObject.layer = LayerMask.NameToLayer(DEFAULT_LAYER_NAME);
                }
                break;
        }
    }
    private void LateUpdate()
    {
        // Skips the per-area loop entirely when no camera area is active. During Appear the camera
        // never scrolls.
        if (cameraStatusDic.ContainsValue(true))
        {
            switch (state)
            {
                case State.Appear:
                    break; 
                case State.Drop: 
                    // While falling, Area_Up is ignored and Area_Down follows the fall speed. For
                    // example, velocity.y of -4 gives speed 4, and UpdatePositionCamera lowers the
                    // camera's y by 4 units per second.
                    foreach (KeyValuePair<string, bool> kv in cameraStatusDic)
                    {
                        if (kv.Value)
                        {
                            switch (kv.Key)
                            {
                                case "Area_Left":
                                    UpdatePositionCamera(1, 0, characterSpeed);
                                    break;
                                case "Area_Right":
                                    UpdatePositionCamera(-1, 0, characterSpeed);
                                    break;
                                case "Area_Down":
                                    UpdatePositionCamera(0, 1, -rigidbody.velocity.y);
                                    break;
                            }
                        }
                    }
                    break; 
                default:
                    foreach (KeyValuePair<string, bool> kv in cameraStatusDic)
                    {
                        if (kv.Value)
                        {
                            switch (kv.Key)
                            {
                                // Each active area moves the camera at characterSpeed in the sign
                                // pattern UpdatePositionCamera expects. Area_Left passes xDir 1,
                                // which lowers the camera's x.
                                case "Area_Left":
                                    UpdatePositionCamera(1, 0, characterSpeed);
                                    break;
                                case "Area_Right":
                                    UpdatePositionCamera(-1, 0, characterSpeed);
                                    break;
                                case "Area_Up":
                                    UpdatePositionCamera(0, -1, characterSpeed);
                                    break;
                                case "Area_Down":
                                    UpdatePositionCamera(0, 1, characterSpeed);
                                    break;
                            }
                        }
                    }
                    break;
            }
        }
    }
    private void Update()
    {
        // Runs before the state checks, so the layer is kept correct even during Appear, Clear and
        // Die.
        UpdateLayer();
        switch (state)
        {
            #region Stage Start & Die & SignPost
            case State.Appear:
                switch (appearType)
                {
                    case AppearType.Left:
                    case AppearType.Right:
                        // MoveTowards with Time.deltaTime as the step moves one unit per second,
                        // so the one-unit offset set in SetManager takes about a second. Within
                        // 0.05 units of the target, physics wakes and the character stands.
                        transform.localPosition = Vector3.MoveTowards(transform.localPosition, appearLoc, Time.deltaTime);
                        AdjustZAxis();
                        if (Tool.Abs(transform.localPosition.x - appearLoc.x) <= 0.05f)
                        {
                            rigidbody.WakeUp();
                            Stand();
                        }
                        break; 
                }
                return;
            case State.Clear:
                switch (appearType)
                {
                    case AppearType.Left:
                    case AppearType.Right:
                        // The walk-out has no end condition here; the character keeps approaching
                        // appearLoc until the stage is cleared.
                        transform.localPosition = Vector3.MoveTowards(transform.localPosition, appearLoc, Time.deltaTime);
                        AdjustZAxis(); 
                        break; 
                } 
                return;
            case State.Die:
                return;
            #endregion
        }
        // Falling faster than 1 unit per second switches state to Drop, but moveType is still
        // processed below. A character walking off a ledge therefore keeps its horizontal motion
        // while it falls.
        CheckFall();
        switch (moveType)
        {
            #region Move
            case ACTION_STAND:
            case ACTION_MATCH: // Default
                // Negative rates refill breath and positive ones spend it, and SetBreathe halves
                // them per second. Standing at -0.3 changes breatheCnt by -0.15 per second, so a
                // full 1 drops to 0 in about 6.7 seconds.
                SetBreathe(-0.3f);
                break;
            case ACTION_MOVE_LEFT:
            case ACTION_MOVE_RIGHT: // Walk
            case ACTION_MATCH_LEFT:
            case ACTION_MATCH_RIGHT: // Match Walk
                SetBreathe(-0.2f); 
                // Transfer moves in local space, and Direction rotates 180 degrees about Y when
                // facing left. So Vector3.right always moves toward the facing side.
                Transfer(Vector3.right, WalkSpd);
                AdjustZAxis();
                break;
            case ACTION_MOVE_CLIMB_SLIDE: // Climb X
                SetBreathe(-0.1f); 
                Transfer(Vector3.right, 0.7f);
                break;
            case ACTION_MOVE_CLIMB_UP: // Climb Y
                SetBreathe(-0.1f);
                Transfer(Vector3.up, climbCoefficient[climbCoefficientType]);
                break;
            case ACTION_MOVE_CRAWL_LEFT:
            case ACTION_MOVE_CRAWL_RIGHT: // Crawl Walk
                SetBreathe(-0.1f);
                Transfer(Vector3.right, CrawlSpd);
                break;
            case ACTION_MOVE_LADDER_UP: // Ladder Up
                SetBreathe(-0.1f);
                Transfer(Vector3.up, LadderSpd);
                break; 
            case ACTION_MOVE_LADDER_DOWN: // Ladder Down
                SetBreathe(-0.1f);
                Transfer(Vector3.down, LadderSpd);
                break; 
            case ACTION_MOVE_LADDER_EDGE_UP:
                SetBreathe(-0.1f);
                Transfer(Vector3.up, 0.7f);
                break; 
            case ACTION_MOVE_LADDER_EDGE_DOWN: 
                SetBreathe(-0.1f);
                Transfer(Vector3.down, 0.7f);
                break; 
            case ACTION_HOLD_PUSH_LEFT:
            case ACTION_HOLD_PUSH_RIGHT: // Push Heavy
                SetBreathe(-0.05f);
                Transfer(Vector3.right, PushSpd);
                AdjustZAxis();
                break;
            case ACTION_HOLD_BOTH_PUSH_LEFT:
            case ACTION_HOLD_BOTH_PUSH_RIGHT: // Push
                SetBreathe(-0.05f); 
                Transfer(Vector3.right, PushSpd);
                AdjustZAxis();
                break;
            case ACTION_HOLD_BOTH_PULL_LEFT:
            case ACTION_HOLD_BOTH_PULL_RIGHT: // Pull
                SetBreathe(-0.05f); 
                // A pull faces the object but moves along the local left axis. MoveHold sets the
                // facing opposite to the direction of travel, so the character backs away dragging
                // the object.
                Transfer(Vector3.left, PullSpd);
                AdjustZAxis();
                break;
            case ACTION_HIDE: 
                // Hiding spends breath at 0.2, which is 0.1 per second after halving. From 0 the
                // level reaches 1 after 10 seconds, and SetBreathe then ends the hide;
                // hide-walking at 0.25 takes 8 seconds.
                SetBreathe(0.2f);
                break;
            case ACTION_HIDE_LEFT:
            case ACTION_HIDE_RIGHT: // Hide Move
                SetBreathe(0.25f); 
                Transfer(Vector3.right, HideSpd);
                AdjustZAxis();
                break;
            #endregion
            #region Time
            // These codes mean the character is idle or waiting on an animation event. Nothing
            // moves, and SetBreathe is not called, so the breath level holds steady.
            case ACTION_MOVE:
            case ACTION_MOVE_CLIMB:
            case ACTION_MOVE_CRAWL:
            case ACTION_MOVE_LADDER:
            case ACTION_HOLD: // Hold
            case ACTION_LAND: // Land
            case 9:
            case 10:
            case ACTION_MOVE_UP:
            case ACTION_MOVE_DOWN:
            case ACTION_MOVE_CRAWL_STOP: // Crawl Idle
            case ACTION_MOVE_CRAWL_READY:
            case ACTION_MOVE_CRAWL_STAND:
            case ACTION_MOVE_LADDER_STOP: // Ladder Idle
            case 46:
            case 47:
            case 48:
            case 49:
            case 50:
            case 57:
            case 58:
            case 59:
            case 60:
            case 73:
            case 74:
                break;
                #endregion
        }
    }
    #endregion

    #region Action
    /// <summary>
    /// Entry point for directional input. Climb and Action only record the direction, the inactive
    /// states ignore it, and Stand, Walk and HideWalk fall through to MoveDefault.
    /// </summary>
    public void Move(int type)
    {
        switch (state)
        {
            case State.Climb:
            case State.Action:
                Reservation(type);
                break;
            case State.Crawl:
                MoveCrawl(type);
                break;
            case State.Ladder:
                MoveLadder(type);
                break;
            case State.Hold:
                MoveHold(type);
                break;
            case State.Hide:
                MoveHide(type);
                break;
            case State.Match:
                MoveMatch(type);
                break;
            case State.Wait:
            case State.Appear:
            case State.Drop:
            case State.Elevator:
            case State.Clear:
            case State.Die:
                break;
            default:
                MoveDefault(type);
                break;
        }
    }
    private void Reservation(int type)
    {
        // The stored direction is read when the running animation ends, for example by EndBoxClimb
        // or the Land handler, to continue walking.
        currentMoveType = type;
    }
    private void MoveDefault(int type)
    {
        currentMoveType = type;
        // moveType is set to the raw input first. An up or down press that neither climbs nor
        // crawls therefore stays an idle code in Update.
        moveType = type;
        switch (type)
        {
            case ACTION_MOVE_LEFT:
                state = State.Walk;
                Direction(ACTION_MOVE_LEFT);
                Walk("Walk");
                break;
            case ACTION_MOVE_RIGHT:
                state = State.Walk;
                Direction(ACTION_MOVE_RIGHT);
                Walk("Walk");
                break; 
            case ACTION_MOVE_UP:
                if (isElevator)
                {
                    MoveElevator(type);
                }
                else
                {
                    Climb();
                }
                break; 
            case ACTION_MOVE_DOWN:
                if (isElevator)
                {
                    MoveElevator(type);
                }
                else
                {
                    Crawl();
                }
                break;
        }
    }
    private void MoveCrawl(int type)
    {
        currentMoveType = type;
        switch (type)
        {
            // timeScale both freezes the crawl animation and, through moveType, stops the motion
            // when no horizontal direction is held.
            case ACTION_MOVE_LEFT:
                Direction(ACTION_MOVE_LEFT);
                animation.timeScale = 1f;
                moveType = ACTION_MOVE_CRAWL_LEFT;
                break;
            case ACTION_MOVE_RIGHT:
                Direction(ACTION_MOVE_RIGHT);
                animation.timeScale = 1f;
                moveType = ACTION_MOVE_CRAWL_RIGHT;
                break;
            default:
                animation.timeScale = 0f;
                moveType = ACTION_MOVE_CRAWL_STOP;
                break;
        }
    }
    private void MoveLadder(int type)
    {
        currentMoveType = type;
        switch (type)
        {
            case ACTION_MOVE_UP:
                animation.timeScale = 1f;
                moveType = ACTION_MOVE_LADDER_UP;
                break;
            case ACTION_MOVE_DOWN:
                animation.timeScale = 1f;
                moveType = ACTION_MOVE_LADDER_DOWN;
                break;
            // While a ladder-edge move is running, its codes are left alone. Any other direction,
            // such as left or right, pauses the character on the ladder.
            case ACTION_MOVE_LADDER_EDGE_UP: 
            case ACTION_MOVE_LADDER_EDGE_DOWN: 
                break;
            default:
                animation.timeScale = 0f;
                moveType = ACTION_MOVE_LADDER_STOP;
                break;
        }
    }
    private void MoveHold(int type)
    {
        currentMoveType = type;
        switch (type)
        {
            case ACTION_MOVE_LEFT:
                switch (holdType)
                {
                    // A push-only object cannot be pulled. Moving away from it lets go, and the
                    // input is sent through Move again as an ordinary walk from Stand.
                    case HOLD_PUSHONLY:
                        if (type == holdDirection)
                        {
                            MoveHoldSound(true);
                            Walk("Push_Heavy");
                            moveType = ACTION_HOLD_PUSH_LEFT;
                        }
                        else
                        {
                            Leave();
                            state = State.Stand;
                            Move(type);
                        }
                        break;
                    // With push-and-pull the character always faces the object. Moving toward
                    // holdDirection pushes, and moving the other way pulls. For any other
                    // holdType, left and right input is only recorded.
                    case HOLD_PUSHANDPULL:
                        if (type == holdDirection)
                        {
                            Direction(ACTION_MOVE_LEFT);
                            MoveHoldSound(true);
                            Walk("Push");
                            moveType = ACTION_HOLD_BOTH_PUSH_LEFT;
                        }
                        else
                        {
                            Direction(ACTION_MOVE_RIGHT);
                            MoveHoldSound(true);
                            Walk("Pull");
                            moveType = ACTION_HOLD_BOTH_PULL_LEFT;
                        }
                        break;
                }
                break;
            case ACTION_MOVE_RIGHT:
                switch (holdType)
                {
                    case HOLD_PUSHONLY:
                        if (type == holdDirection)
                        {
                            MoveHoldSound(true);
                            Walk("Push_Heavy");
                            moveType = ACTION_HOLD_PUSH_RIGHT;
                        }
                        else
                        {
                            Leave();
                            state = State.Stand;
                            Move(type);
                        }
                        break;
                    case HOLD_PUSHANDPULL:
                        if (type == holdDirection)
                        {
                            Direction(ACTION_MOVE_RIGHT);
                            MoveHoldSound(true);
                            Walk("Push");
                            moveType = ACTION_HOLD_BOTH_PUSH_RIGHT;
                        }
                        else
                        {
                            Direction(ACTION_MOVE_LEFT);
                            MoveHoldSound(true);
                            Walk("Pull");
                            moveType = ACTION_HOLD_BOTH_PULL_RIGHT;
                        }
                        break;
                }
                break;
        }
    }
    private void MoveHoldSound(bool isMove)
    {
        // The clip name depends only on holdSoundType, so the same clip is named when starting and
        // stopping the loop.
        string type = "";
        switch (holdSoundType)
        {
            case HOLD_SOUND_BOX:
                type = "Survivor_Box_Move";
                break;
            case HOLD_SOUND_TRAP:
                type = "Effect_Trap_Move";
                break;
        }
        if (isMove)
        {
            soundMgr.LoopEffectSound(type);
        }
        else
        {
            soundMgr.StopEffectSound(type);
        }
    }
    /// <summary>
    /// Only left and right do anything here; other directions are just recorded and the current
    /// motion continues.
    /// </summary>
    private void MoveHide(int type)
    {
        currentMoveType = type;
        switch (type)
        {
            case ACTION_MOVE_LEFT:
                Direction(ACTION_MOVE_LEFT);
                Walk("Hide_Move");
                moveType = ACTION_HIDE_LEFT;
                break;
            case ACTION_MOVE_RIGHT:
                Direction(ACTION_MOVE_RIGHT);
                Walk("Hide_Move");
                moveType = ACTION_HIDE_RIGHT;
                break;
        }
    }
    private void MoveMatch(int type)
    {
        // Input is dropped entirely while the match is being struck, including updating
        // currentMoveType.
        if (isLightOn)
        {
            return;
        }
        currentMoveType = type;
        switch (type)
        {
            case ACTION_MOVE_LEFT:
                Direction(ACTION_MOVE_LEFT);
                Walk("Walk_Light");
                moveType = ACTION_MATCH_LEFT;
                break;
            case ACTION_MOVE_RIGHT:
                Direction(ACTION_MOVE_RIGHT);
                Walk("Walk_Light");
                moveType = ACTION_MATCH_RIGHT;
                break;
        }
    }
    /// <summary>
    /// The ride starts only if the elevator allows that direction, and this character is passed to
    /// the elevator. ElevatorStart and ElevatorArrive are the public entry points that set and
    /// clear the Elevator state.
    /// </summary>
    private void MoveElevator(int type)
    {
        switch (type)
        {
            case ACTION_MOVE_UP:
                if (elevator.CanMoveUp())
                {
                    soundMgr.LoopEffectSound("Effect_Elevator");
                    elevator.MoveUp(this);
                }
                break;
            case ACTION_MOVE_DOWN:
                if (elevator.CanMoveDown())
                {
                    soundMgr.LoopEffectSound("Effect_Elevator");
                    elevator.MoveDown(this);
                }
                break;
        }
    }

    public void Stop(int type)
    {
        // Clearing the direction first makes StopHide and StopMatch, and later animation-end
        // handlers, choose their idle branches.
        currentMoveType = ACTION_STAND;
        switch (state)
        {
            case State.Climb:
            case State.Action:
                Reservation(type);
                break;
            case State.Crawl:
                StopCrawl(type);
                break;
            case State.Ladder:
                StopLadder(type);
                break;
            case State.Hold:
                StopHold(type);
                break;
            case State.Hide:
                StopHide();
                break;
            case State.Match:
                StopMatch();
                break;
            case State.Wait:
            case State.Appear:
            case State.Drop:
            case State.Elevator:
            case State.Clear:
            case State.Die:
                break;
            default:
                StopDefault(type);
                break;
        }
    }
    private void StopDefault(int type)
    {
        // Only releasing left or right stands the character, keeping the released direction as
        // facing. Releasing up or down changes nothing here.
        switch (type)
        {
            case ACTION_MOVE_LEFT:
                Direction(ACTION_MOVE_LEFT);
                Stand();
                break;
            case ACTION_MOVE_RIGHT:
                Direction(ACTION_MOVE_RIGHT);
                Stand();
                break;
        }
    }
    private void StopCrawl(int type)
    {
        switch (type)
        {
            case ACTION_MOVE_LEFT:
            case ACTION_MOVE_RIGHT:
                animation.timeScale = 0f;
                moveType = ACTION_MOVE_CRAWL_STOP;
                break;
        }
    }
    private void StopLadder(int type)
    {
        switch (type)
        {
            case ACTION_MOVE_UP:
            case ACTION_MOVE_DOWN:
                // Releasing up or down does not interrupt an edge move that is already animating.
                if (moveType != ACTION_MOVE_LADDER_EDGE_UP && moveType != ACTION_MOVE_LADDER_EDGE_DOWN)
                {
                    animation.timeScale = 0f;
                    moveType = ACTION_MOVE_LADDER_STOP; 
                } 
                break;
        }
    }
    private void StopHold(int type) 
    { 
        switch (type) 
        { 
            case ACTION_MOVE_LEFT:
            case ACTION_MOVE_RIGHT: 
                // The held object stays attached under holdPoint; only the motion and the loop
                // sound stop, and the Hold pose plays once.
                MoveHoldSound(false);
                animation.loop = false;
                animation.AnimationName = "Hold"; 
                moveType = ACTION_HOLD; 
                break; 
        } 
    }
    private void StopHide()
    {
        // Also called from the Hide animation's End event. With a direction held it becomes
        // hide-walking, and otherwise it settles into the Hide_Stop pose.
        switch (currentMoveType)
        {
            case ACTION_MOVE_LEFT:
                Direction(ACTION_MOVE_LEFT);
                Walk("Hide_Move");
                moveType = ACTION_HIDE_LEFT; 
                break; 
            case ACTION_MOVE_RIGHT:
                Direction(ACTION_MOVE_RIGHT);
                Walk("Hide_Move");
                moveType = ACTION_HIDE_RIGHT; 
                break; 
            default:
                moveType = ACTION_HIDE;
                animation.loop = false;
                animation.AnimationName = "Hide_Stop";
                break; 
        }
    }
    private void StopMatch()
    {
        if (isLightOn)
        {
            return;
        }
        // Runs only once the flame is lit. A held direction keeps walking with the light, and
        // otherwise the character stands holding it.
        switch (currentMoveType) 
        {
            case ACTION_MOVE_LEFT:
                Direction(ACTION_MOVE_LEFT); 
                Walk("Walk_Light");
                moveType = ACTION_MATCH_LEFT;
                break; 
            case ACTION_MOVE_RIGHT:
                Direction(ACTION_MOVE_RIGHT); 
                Walk("Walk_Light");
                moveType = ACTION_MATCH_RIGHT;
                break; 
            default:
                animation.loop = true;
                animation.AnimationName = "Stand_Light";
                moveType = ACTION_MATCH; 
                break; 
        }
    }
    public void Action(int type, bool isStart)
    {
        // Hold, hide and match actions start or end only from these states; in any other state the
        // call is ignored.
        switch(state)
        {
            case State.Stand:
            case State.Walk:
            case State.Hold:
            case State.Hide:
            case State.HideWalk:
                switch (type)
                {
                    case ACTION_HOLD:
                        Hold(isStart);
                        return;
                    case ACTION_HIDE:
                        Hide(isStart);
                        return;
                    case ACTION_MATCH:
                        Match(isStart);
                        return;
                }
                break;
        }
    }
    #endregion
    #region Method
    private void InitializeFlag()
    {
        canHold = false;
        canClimb = false;
    }
    /// <summary>
    /// Rotating 180 degrees about Y mirrors the skeleton and flips the local x axis that Transfer
    /// uses. Codes other than left and right leave the facing unchanged.
    /// </summary>
    private void Direction(int type)
    {
        switch (type)
        {
            case ACTION_MOVE_LEFT:
                characterDirection = ACTION_MOVE_LEFT;
                transform.rotation = Quaternion.Euler(0, 180, 0);
                break;
            case ACTION_MOVE_RIGHT:
                characterDirection = ACTION_MOVE_RIGHT;
                transform.rotation = Quaternion.Euler(0, 0, 0);
                break;
        }
    }
    /// <summary>
    /// Also restores gravity to 1 after climbs, ladders and landings. When facing a registered
    /// holdable object, the Ready_Hold pose replaces the plain stand.
    /// </summary>
    private void Stand()
    {
        state = State.Stand;
        rigidbody.gravityScale = 1;
        if (canHold && characterDirection == holdDirection && holdObject != null)
        {
            animation.loop = true;
            animation.AnimationName = "Ready_Hold";
        }
        else
        {
            animation.loop = true;
            animation.AnimationName = "Stand";
        }
        moveType = ACTION_STAND; 
    }
    private void Walk(string type)
    {
        animation.loop = true;
        animation.AnimationName = type;
    }
    private void Transfer(Vector3 direction, float spd)
    {
        // Stored before moving so that LateUpdate can scroll the camera at the same speed.
        characterSpeed = spd;
        direction *= Time.deltaTime * characterSpeed;
        transform.Translate(direction);
    }
    private void AdjustZAxis()
    {
        // Pins the depth to 0 after horizontal moves.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0); 
    }
    #region Climb
    private void Climb()
    {
        // Only CLIMB_BOX and CLIMB_LADDER start a climb. Any other code, including the post-climb
        // CLIMB_LOW, CLIMB_HIGH and CLIMB_JUMP, just stands.
        if (canClimb)
        {
            switch (climbType)
            {
                case CLIMB_BOX:
                    BoxClimb();
                    break;
                case CLIMB_LADDER:
                    LadderClimb();
                    break;
                default:
                    Stand();
                    break;
            }
        }
        else
        {
            Stand();
        }
    }
    private void BoxClimb()
    {
        if (characterDirection == holdDirection)
        {
            // Example: a box of climbHeight 3 seen from characterHeight 1 gives 2, which selects
            // CLIMB_HIGH, coefficient index 1 (0.77 per second) and the Climb_Middle animation. A
            // difference of 0, a negative one, or anything above 3 just stands.
            int direction = climbHeight - characterHeight;
            switch (direction)
            {
                case 1:
                    climbType = CLIMB_LOW;
                    break;
                case 2:
                    climbType = CLIMB_HIGH;
                    break;
                case 3:
                    climbType = CLIMB_JUMP;
                    break;
                default:
                    Stand();
                    return;
            }
            soundMgr.PlayEffectSound("Survivor_Box_Climb");
            climbCoefficientType = direction - 1;
            string type = "";
            switch (climbCoefficientType)
            {
                case 0:
                    type = "Climb_Low";
                    break;
                case 1:
                    type = "Climb_Middle";
                    break;
                case 2:
                    type = "Climb_High";
                    break;
            }
            canHold = false;
            state = State.Climb;
            // Gravity is turned off so the scripted slide and rise are not pulled back down.
            // EndBoxClimb or Stand restores it.
            rigidbody.gravityScale = 0;

            animation.loop = false;
            animation.AnimationName = type;
        }
    }
    private void EndBoxClimb()
    {
        switch (currentMoveType)
        {
            case ACTION_MOVE_LEFT:
                rigidbody.gravityScale = 1;
                Direction(ACTION_MOVE_LEFT); 
                Walk("Walk");
                moveType = ACTION_MOVE_LEFT;
                state = State.Walk;
                break; 
            case ACTION_MOVE_RIGHT:
                rigidbody.gravityScale = 1;
                Direction(ACTION_MOVE_RIGHT);
                Walk("Walk");
                moveType = ACTION_MOVE_RIGHT;
                state = State.Walk;
                break; 
            default:
                Stand();
                break;
        }
    }
    private void LadderClimb()
    {
        if (isLadderEdge)
        {
            return;
        }
        state = State.Ladder;
        moveType = ACTION_MOVE_LADDER_UP;
        // Snaps onto the ladder's x and lifts the character 0.1 units with gravity off, so
        // LadderSpd alone moves it.
        transform.localPosition = new Vector3(ladderLocX, transform.localPosition.y + 0.1f, transform.localPosition.z);
        rigidbody.gravityScale = 0;
        animation.loop = true;
        animation.AnimationName = "Climb_Ladder";
    }
    #endregion
    #region Crawl
    private void Crawl()
    {
        // CLIMB_CRAWL lies down to crawl under a box, and CLIMB_LADDER_TOP starts the descent onto
        // a ladder.
        if (canClimb)
        {
            switch (climbType)
            {
                case CLIMB_CRAWL:
                    Prostrate();
                    break;
                case CLIMB_LADDER_TOP:
                    LadderDown();
                    break;
                default:
                    Stand();
                    break;
            }
        }
        else
        {
            Stand();
        }
    }
    private void Prostrate()
    {
        // Only starts when facing the box. CRAWL_READY is an idle code, so nothing moves until the
        // Crawl_Ready event.
        if (characterDirection == holdDirection)
        {
            state = State.Climb;
            moveType = ACTION_MOVE_CRAWL_READY;
            animation.loop = false;
            animation.AnimationName = "Crawl_Ready"; 
        }
    }
    private void LadderDown()
    {
        state = State.Action;
        moveType = ACTION_MOVE_LADDER_EDGE_DOWN;
        // With the collider as a trigger, the character stops colliding physically while the edge
        // move lowers it at 0.7 units per second. The Climb_Ladder_Down event makes it solid
        // again.
        collider.isTrigger = true;
        rigidbody.gravityScale = 0;
        animation.loop = false;
        animation.AnimationName = "Climb_Ladder_Down"; 
    }
    #endregion
    #region Hold
    private void Hold(bool isStart)
    {
        if (isStart)
        {
            // Only a standing character facing holdDirection can start an action.
            if (state == State.Stand)
            {
                if (canHold && characterDirection == holdDirection)
                {
                    switch (holdType)
                    {
                        case HOLD_PUSHONLY:
                        case HOLD_PUSHANDPULL:
                            if (holdObject != null)
                            {
                                soundMgr.PlayEffectSound("Survivor_Hold");
                                state = State.Hold;
                                animation.loop = false;
                                animation.AnimationName = "Hold";
                                // The grabbed object becomes a dynamic body parented to holdPoint,
                                // so it follows the character's movement.
                                holdObject.rigidBody.bodyType = RigidbodyType2D.Dynamic;
                                holdObject.main.transform.SetParent(holdPoint.transform); 
                            } 
                            break;
                        case HOLD_ACTION_TRAP:
                            state = State.Action;
                            soundMgr.PlayEffectSound("Survivor_Hold");
                            if (holdTrap.lockState == Trap.LockState.Lock)
                            {
                                animation.loop = false;
                                animation.AnimationName = "Trap_Open";
                            }
                            else
                            {
                                animation.loop = false;
                                animation.AnimationName = "Trap_Close";
                            }
                            break;
                        // Unlike the other actions, the side-wall push leaves state at Stand while
                        // its animation plays.
                        case HOLD_ACTION_SIDEWALL:
                            soundMgr.PlayEffectSound("Survivor_Hold");
                            animation.loop = false; 
                            animation.AnimationName = "Push_WeakColumn";
                            break; 
                        case HOLD_LEVER_SWITCH:
                            state = State.Action;
                            soundMgr.PlayEffectSound("Survivor_Hold");
                            animation.loop = false;
                            animation.AnimationName = "Control_Switch";
                            break;
                        case HOLD_LEVER_LEVER:
                            state = State.Action;
                            soundMgr.PlayEffectSound("Survivor_Hold");
                            if (holdLever.isOpen)
                            {
                                animation.loop = false; 
                                animation.AnimationName = "Lever_Up"; 
                            }
                            else
                            {
                                animation.loop = false; 
                                animation.AnimationName = "Lever_Down"; 
                            }
                            break;
                    }
                }
            }
        }
        else
        {
            // Releasing the hold input always ends in Stand, whether or not anything was attached.
            Release(); 
            Stand();
        }
    }
    private void Release()
    {
        // Detaches the object but keeps holdObject and canHold, so the same object can be grabbed
        // again without re-entering its trigger.
        if (holdObject != null)
        {
            MoveHoldSound(false);
            holdObject.rigidBody.bodyType = RigidbodyType2D.Kinematic;
            holdObject.main.transform.SetParent(stage.transform); 
        }
    }
    public void Leave()
    {
        // Unlike Release, this forgets the object and clears canHold.
        if (holdObject != null)
        {
            canHold = false;
            MoveHoldSound(false);
            holdObject.rigidBody.bodyType = RigidbodyType2D.Kinematic;
            holdObject.main.transform.SetParent(stage.transform);
            holdObject = null;
        }
    }
    public void LeaveFromTrap()
    {
        Leave();
        // After letting go of a moving trap, a held direction resumes walking; otherwise the
        // character stands.
        if (currentMoveType == ACTION_MOVE_LEFT || currentMoveType == ACTION_MOVE_RIGHT)
        {
            MoveDefault(currentMoveType);
        }
        else
        {
            Stand();
        }
    }
    #endregion
    #region Hide
    private void Hide(bool isStart)
    {
        if (isStart)
        {
            // A hide can start from walking or from holding a lit match, and any motion in
            // progress stops.
            if (state == State.Stand || state == State.Walk || state == State.Match)
            {
                state = State.Hide;
                moveType = ACTION_HIDE;
                animation.loop = false;
                animation.AnimationName = "Hide";
            }
        }
        else
        {
            if (state == State.Hide)
            {
                // Stops the heartbeat loop that the Hide animation's Sound_Hide event started.
                soundMgr.StopEffectSound("Survivor_Hide_HeartBeat");
                soundMgr.PlayEffectSound("Survivor_Hide_Breathout");
                switch (currentMoveType)
                {
                    case ACTION_MOVE_LEFT:
                        state = State.Walk; 
                        Direction(ACTION_MOVE_LEFT);
                        Walk("Walk");
                        moveType = ACTION_MOVE_LEFT;  
                        break; 
                    case ACTION_MOVE_RIGHT:
                        state = State.Walk; 
                        Direction(ACTION_MOVE_RIGHT);
                        Walk("Walk");
                        moveType = ACTION_MOVE_RIGHT;  
                        break; 
                    default:
                        Stand(); 
                        break; 
                }
            }
        }
    }
    #endregion
    #region Match
    private void Match(bool isStart)
    {
        // Needs at least one match. Each strike spends one, refreshes the count through the
        // GameManager and tries the UseMatch achievement.
        if (isStart && UserData.Instance.GetMatchCount() > 0)
        {
            isLightOn = true;
            moveType = ACTION_MATCH; 
            UserData.Instance.AddMatchCount(-1);
            gameMgr.SetMatchCnt();
            state = State.Match;
            animation.loop = false;
            animation.AnimationName = "Light_Match";
            AchievementManager.TryUnlock(AchievementName.UseMatch);
        }
    }
    #endregion
    #region Elevator
    public void ElevatorStart()
    {
        state = State.Elevator;
        // The character rides at gravity 3 in Elevator state, where Move and Stop ignore input.
        // ElevatorArrive restores gravity 1 and stands.
        rigidbody.gravityScale = 3;
        animation.loop = true;
        animation.AnimationName = "Stand"; 
    }
    public void ElevatorArrive()
    {
        soundMgr.StopEffectSound("Effect_Elevator");
        rigidbody.gravityScale = 1;
        Stand(); 
    }
    #endregion
    #endregion

    #region Collision
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Falling onto anything with a first-contact vertical speed above 10 kills the character.
        // Tag handling below still runs in the same call.
        if (state == State.Drop && collision.contacts[0].relativeVelocity.y > 10f)
        {
            Die();
            AchievementManager.TryUnlock(AchievementName.DieByFalling);
        }
        // Objects without a Tag component are skipped by the null-conditional pattern match.
        if (collision.gameObject.GetComponent<Tag>()?.type is Tag.Type type)
        {
            switch (type)
            {
                case Tag.Type.Edge:
                    isLadderEdge = true;
                    // Reaching a ladder's edge while climbing up starts the stand-up animation.
                    // The collider becomes a trigger until that animation's event makes it solid
                    // again.
                    if (moveType == ACTION_MOVE_LADDER_UP)
                    {
                        state = State.Action;
                        collider.isTrigger = true;
                        moveType = ACTION_MOVE_LADDER_EDGE_UP;
                        animation.loop = false; 
                        animation.AnimationName = "Climb_Ladder_Stand"; 
                    }
                    break;
                case Tag.Type.Land:
                    if (state == State.Drop)
                    {
                        soundMgr.PlayEffectSound("Survivor_Landing");
                        moveType = ACTION_LAND;
                        animation.loop = false;
                        animation.AnimationName = "Land";
                    }
                    // Any contact with ground resets characterHeight to 0, even when the character
                    // was not falling.
                    characterHeight = 0;
                    break;
                case Tag.Type.Box:
                    if (state == State.Drop)
                    {
                        soundMgr.PlayEffectSound("Survivor_Landing");
                        moveType = ACTION_LAND;
                        animation.loop = false;
                        animation.AnimationName = "Land";
                        // Landing on a box sets characterHeight to that box's step height, so the
                        // next BoxClimb measures from there.
                        characterHeight = collision.gameObject.GetComponentInChildren<Box>().climbHeight;
                    }
                    break;
                case Tag.Type.Trap:
                    collision.gameObject.GetComponent<Trap>().Activate();
                    soundMgr.PlayEffectSound("Effect_Trap_Catch");
                    Die();
                    AchievementManager.TryUnlock(AchievementName.DieByTrap);
                    break;
                case Tag.Type.Zombie:
                    if (!IsHide())
                    {
                        Zombie zombie = collision.gameObject.GetComponent<Zombie>();
                        // Hidden characters and dead zombies are ignored. Die's own guard stops
                        // repeated contacts from restarting the death.
                        if (zombie != null && zombie.IsDied == false)
                        {
                            zombie.Attack();
                            Die();
                        }
                    }
                    break;
            }
        }
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
        // Repeats the zombie check on every contact frame, so leaving a hide while still touching
        // a zombie is fatal.
        if (collision.gameObject.GetComponent<Tag>()?.type is Tag.Type type)
        {
            switch (type)
            {
                case Tag.Type.Zombie:
                    if (!IsHide())
                    {
                        Zombie zombie = collision.gameObject.GetComponent<Zombie>();
                        if (zombie != null && zombie.IsDied == false)
                        {
                            zombie.Attack();
                            Die();
                        }
                    }
                    break;
            }
        }
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.GetComponent<Tag>()?.type is Tag.Type type)
        {
            switch (type)
            {
                case Tag.Type.Edge:
                    isLadderEdge = false; 
                    break; 
            }
        }
    }
    private void CheckHoldDirection(Transform t)
    {
        // Compares the object's world x with the character's local x. Strictly greater means
        // right, and anything else, including equal, means left.
        holdDirection = t.position.x > transform.localPosition.x ? ACTION_MOVE_RIGHT : ACTION_MOVE_LEFT;
    }
    private void OnTriggerEnter2D(Collider2D collider)
    {
        Obstacle obstacle = collider.GetComponent<Obstacle>();
        if (obstacle == null)
        {
            return;
        }
        switch (obstacle.obstacleType)
        {
            case Obstacle.ObstacleType.Camera:
                switch (state)
                {
                    case State.Appear:
                        break;
                    default:
                        // The trigger object's name is the dictionary key. Entries are not changed
                        // during Appear.
                        cameraStatusDic[collider.name] = true; 
                        break;
                }
                break;
            case Obstacle.ObstacleType.Box:
                Box box = collider.GetComponent<Box>();
                climbHeight = box.climbHeight;
                // ClimbAndCrawl leaves climbType at whatever it was before.
                switch (box.climbType)
                {
                    case Box.ClimbType.Climb:
                        climbType = CLIMB_BOX; 
                        break; 
                    case Box.ClimbType.Crawl:
                        climbType = CLIMB_CRAWL; 
                        break; 
                    case Box.ClimbType.ClimbAndCrawl: 
                        break; 
                }
                canClimb = true;
                // A new box is only registered for holding when nothing is held already. The hold
                // direction is taken from the box's rigidbody transform.
                if (holdObject == null)
                {
                    switch (box.pushType)
                    {
                        case HoldObject.PushType.None:
                            canHold = false;
                            break; 
                        case HoldObject.PushType.PushOnly:
                            holdSoundType = HOLD_SOUND_BOX;
                            canHold = true;
                            holdType = HOLD_PUSHONLY;
                            holdObject = box;
                            break; 
                        case HoldObject.PushType.PushAndPull:
                            holdSoundType = HOLD_SOUND_BOX;
                            canHold = true;
                            holdType = HOLD_PUSHANDPULL;
                            holdObject = box;
                            break; 
                    }
                    CheckHoldDirection(collider.GetComponentInParent<Rigidbody2D>().transform);
                }
                break; 
            case Obstacle.ObstacleType.Ladder:
                // A ladder registers only when the character is not in Stand; OnTriggerStay2D sets
                // canClimb alone on every step.
                if (state != State.Stand)
                {
                    canClimb = true;
                    climbType = CLIMB_LADDER;
                    ladderLocX = collider.transform.localPosition.x;
                }
                break;
            case Obstacle.ObstacleType.LadderTop:
                canClimb = true;
                climbType = CLIMB_LADDER_TOP;
                break;
            case Obstacle.ObstacleType.Bottom:
                if (state == State.Ladder)
                {
                    Stand();
                }
                break;
            case Obstacle.ObstacleType.Trap:
                Trap trap = collider.GetComponent<Trap>();
                switch (trap.trapType)
                {
                    case Trap.TrapType.LockAndUnlock:
                        holdType = HOLD_ACTION_TRAP;
                        canHold = true;
                        holdTrap = trap;
                        break;
                    case Trap.TrapType.Moveable:
                        holdSoundType = HOLD_SOUND_TRAP;
                        holdType = HOLD_PUSHANDPULL;
                        canHold = true;
                        holdObject = trap;
                        break;
                }
                // Derived from the current moveType's last digit plus 10. For example, moveType 21
                // gives 11. Hold works only if the result equals characterDirection.
                holdDirection = (moveType % 10) + 10;
                break;
            case Obstacle.ObstacleType.SideWall:
                holdSideWall = collider.GetComponent<SideWall>();
                holdType = HOLD_ACTION_SIDEWALL;
                canHold = true;
                holdDirection = (moveType % 10) + 10;
                break;
            case Obstacle.ObstacleType.Lever:
                // Levers are ignored while a box or trap is registered for holding.
                if (holdObject != null)
                {
                    return;
                }
                holdLever = collider.GetComponent<Lever>();
                canHold = true;
                switch (holdLever.leverType)
                {
                    case Lever.LeverType.Switch:
                        holdType = HOLD_LEVER_SWITCH;
                        break; 
                    case Lever.LeverType.Lever:
                        holdType = HOLD_LEVER_LEVER; 
                        break; 
                }
                holdDirection = (moveType % 10) + 10;
                break;
            case Obstacle.ObstacleType.SignPost:
                SignPost signPost = collider.GetComponent<SignPost>();
                signPost.Arrive();
                soundMgr.PlayEffectSound("Effect_SignPost");
                GameData.Instance.Clear();
                state = State.Clear;
                // The character walks one unit further in the sign post's exit direction, and
                // Update's Clear branch carries it there. Door and Drop exits do not move it.
                appearType = signPost.disappearType; 
                switch (appearType)
                {
                    case AppearType.Left:
                        Direction(ACTION_MOVE_LEFT);
                        appearLoc = new Vector3(transform.localPosition.x - 1, transform.localPosition.y, transform.localPosition.z);
                        Walk("Walk");
                        break; 
                    case AppearType.Right:
                        Direction(ACTION_MOVE_RIGHT);
                        appearLoc = new Vector3(transform.localPosition.x + 1, transform.localPosition.y, transform.localPosition.z);
                        Walk("Walk");
                        break; 
                    case AppearType.Door:
                        break; 
                    case AppearType.Drop:
                        break; 
                } 
                gameMgr.ClearStage();
                break;
            case Obstacle.ObstacleType.ContinuePoint:
                ContinuePoint cPoint = collider.GetComponent<ContinuePoint>(); 
                cPoint.Arrive();
                // The point's world position is stored, and SetManager later applies it as the
                // character's local position on resume.
                appearLoc = cPoint.transform.position;
                continueIdx = cPoint.index;
                GameData.Instance.SetContinuePoint(continueIdx);
                GameData.Instance.SetContinueLocation(appearLoc);
                soundMgr.PlayEffectSound("Effect_SignPost");
                break;
            case Obstacle.ObstacleType.Elevator:
                elevator = collider.GetComponent<Elevator>();
                elevator.OnElevator();
                soundMgr.PlayEffectSound("Effect_Elevator_Light");
                isElevator = true;
                break;
            case Obstacle.ObstacleType.Crawl:
                switch (state)
                {
                    case State.Crawl:
                        state = State.Climb;
                        moveType = ACTION_MOVE_CRAWL_STAND;
                        animation.loop = false;
                        animation.AnimationName = "Crawl_Stand";
                        break;
                }
                break;
            case Obstacle.ObstacleType.MatchBox:
                collider.GetComponent<MatchBox>().Open();
                Match match = collider.GetComponentInParent<Match>();
                // A box with a count of exactly 1 opens a popup; any other count updates the
                // GameManager's match box state instead.
                if (match.count == 1)
                {
                    gameMgr.OpenMatchBoxPopup(match.matchIndex);
                }
                else
                {
                    gameMgr.SetMatchBox(match.matchIndex, match.count);
                }
                break;
            case Obstacle.ObstacleType.ZombieLie:
                collider.GetComponentInParent<Zombie>().WakeUp();
                break;
        }
    }
    private void OnTriggerStay2D(Collider2D collider)
    {
        Obstacle obstacle = collider.GetComponent<Obstacle>();
        if (obstacle == null)
        {
            return;
        }
        switch (obstacle.obstacleType)
        {
            case Obstacle.ObstacleType.Ladder:
            case Obstacle.ObstacleType.LadderTop:
                // Re-asserts canClimb on every physics step while touching a ladder, so a flag
                // cleared by leaving an overlapping Box, Bottom or LadderTop trigger is set again.
                canClimb = true;
                break;
        }
    }
    private void OnTriggerExit2D(Collider2D collider)
    {
        Obstacle obstacle = collider.GetComponent<Obstacle>();
        if (obstacle == null)
        {
            return;
        }
        switch (obstacle.obstacleType)
        {
            case Obstacle.ObstacleType.Camera:
                switch(state)
                {
                    case State.Appear:
                        break; 
                    default:
                        cameraStatusDic[collider.name] = false; 
                        break; 
                }
                break;
            case Obstacle.ObstacleType.Box:
                // Leaving the held box lets go of it with sound stopped. Leaving a different box
                // while holding another detaches that other one without stopping its sound. In
                // both cases canHold and canClimb are cleared.
                if (canHold == true && 
                    holdObject != null && 
                    holdObject.gameObject == collider.GetComponent<Obstacle>().gameObject)
                {
                    Leave(); 
                }
                else if (holdObject != null)
                {
                    holdObject.rigidBody.bodyType = RigidbodyType2D.Kinematic;
                    holdObject.main.transform.SetParent(stage.transform); 
                    holdObject = null;
                }
                InitializeFlag();
                break;
            case Obstacle.ObstacleType.Bottom:
                // On a ladder the climb flag survives leaving Bottom. A held object is kept only
                // while in Hold.
                if (state != State.Ladder)
                {
                    canClimb = false;
                }
                if (state != State.Hold)
                {
                    Leave();
                } 
                break;
            case Obstacle.ObstacleType.LadderTop:
                canClimb = false;
                break;
            case Obstacle.ObstacleType.Trap:
                Trap trap = collider.GetComponent<Trap>();
                if (trap.trapType == Trap.TrapType.LockAndUnlock && holdType == HOLD_ACTION_TRAP)
                {
                    holdType = 0; 
                }
                if (holdObject != null)
                {
                    // Leaving the trap being pushed lets go and resumes walking or standing.
                    // Otherwise any registered object is detached, or the trap loop sound is
                    // stopped.
                    if (holdObject == trap)
                    {
                        LeaveFromTrap(); 
                    }
                    else
                    {
                        holdObject.rigidBody.bodyType = RigidbodyType2D.Kinematic;
                        holdObject.main.transform.SetParent(stage.transform);
                        holdObject = null;
                    }
                }
                else
                {
                    MoveHoldSound(false);
                }
                break;
            case Obstacle.ObstacleType.SideWall:
            case Obstacle.ObstacleType.Lever:
                canHold = false; 
                break;
            case Obstacle.ObstacleType.Elevator:
                elevator = collider.GetComponent<Elevator>();
                elevator.OutElevator();
                soundMgr.PlayEffectSound("Effect_Elevator_Light");
                isElevator = false;
                break;
            case Obstacle.ObstacleType.ZombieBody:
                collider.GetComponentInParent<Zombie>().Detect();
                // Leaving a zombie body's trigger alerts that zombie and makes its body solid.
                collider.GetComponent<PolygonCollider2D>().isTrigger = false;
                break;
        }
    }
    #endregion

    #region Animation
    private void UpdatePositionCamera(float xDir, float yDir, float spd)
    {
        // Both offsets are subtracted. For example, xDir 1, spd 2 and deltaTime 0.02 lower the
        // camera's x by 0.04.
        float move = xDir * spd * Time.deltaTime;
        float height = yDir * spd * Time.deltaTime;
        newLocalPos = cam.localPosition;
        newLocalPos.x -= move;
        newLocalPos.y -= height;
        cam.localPosition = newLocalPos;
    }
    private void InitializeCameraPosition(Vector3 v)
    {
        // Places the camera on the spawn point's x and y with depth 0.
        cam.localPosition = new Vector3(v.x, v.y, 0);
    }
    private void SetBreathe(float c)
    {
        // Adds half the rate per second. Going above 1 ends any hide and caps the level at 1, and
        // dropping below 0 floors it at 0; the result is reported to the GameManager each call.
        breatheCnt += Time.deltaTime * (c / 2);
        if (breatheCnt > 1)
        {
            Hide(false); 
            breatheCnt = 1;
        }
        else if (breatheCnt < 0)
        {
            breatheCnt = 0;
        }
        gameMgr.SetBreathe(breatheCnt);
    }
    private void CheckFall()
    {
        // Any downward speed above 1 unit per second counts as a fall, checked every Update
        // outside Appear, Clear and Die.
        if (rigidbody.velocity.y < -1f)
        {
            Drop();
        }
    }
    private void Drop()
    {
        // Elevator rides never count as falling.
        if (isElevator)
        {
            return;
        }
        state = State.Drop;
        animation.loop = true;
        animation.AnimationName = "Fall";
    }
    private void Die()
    {
        // Dying twice does nothing. timeScale is set back to 1 because crawling and ladder idling
        // may have frozen the animation at 0, which would stop the Die animation and its GameOver
        // event.
        if (state == State.Die)
        {
            return; 
        }
        soundMgr.PlayEffectSound("Survivor_Die");
        state = State.Die;
        animation.loop = false;
        animation.timeScale = 1f; 
        animation.AnimationName = "Die"; 
    }
    #endregion
}
