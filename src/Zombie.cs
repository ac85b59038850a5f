/*
 * Runs a 2D zombie as a state machine in which Update calls the Check method for the current
 * `state`, and entry methods such as Rest, Roaming, Detect, Chase, Hesitate and Attack set the
 * state, animation and sound. Trigger callbacks fill in `survivor`, `isFind` and `isNearby`, which
 * the detect, chase and hesitate checks read. A box collision reverses the roaming direction.
 * Touching a trap, or overlapping one when the wake-up animation ends, marks the zombie dead and
 * lying. A lying zombie does nothing until WakeUp plays "Wake up", whose Spine "End" event sends
 * it to Rest.
 */
using Spine.Unity;
using System.Collections;
using System.Linq;
using UnityEngine;

public class Zombie : Context
{
    /// <summary>
    /// This body is put to sleep while lying and woken when wake-up ends. It is made kinematic and
    /// stopped on attack, and stops simulating after a trap kill.
    /// </summary>
    public Rigidbody2D range;

    private SkeletonAnimation animation;

    public AudioSource audio;
    public AudioClip[] zombieSounds;
    /// <summary>
    /// Starts at -1, which matches no sound index, so the first PlaySound call always plays.
    /// </summary>
    private int soundType = -1;
    /// <summary>
    /// These are indices into zombieSounds, so the array needs a clip at each index that is used,
    /// up to index 3.
    /// </summary>
    private readonly int SOUND_DEFAULT = 0;
    private readonly int SOUND_HESITATE = 1;
    private readonly int SOUND_CHASE = 2;
    private readonly int SOUND_ATTACK = 3;

    private PolygonCollider2D collider;
    private Rigidbody2D rigidBody;

    [Space]
    [Range(0.1f, 1.0f)]
    public float ChanseDuration = 1;
    /// <summary>
    /// Seconds Stand waits before starting the "Wake up" animation.
    /// </summary>
    public float WakeUpTime = 1.5f;

    private int zombieDirection;
    private float firstX;
    private float firstY;
    private float currentGoalX;
    
    public bool IsDied { get; private set; }

    [Space]
    public float RoamingRange;
    public float RestCycle;
    public float RestTime;
    public float DetectTime;
    /// <summary>
    /// Upper bound of the random factor that adds jitter to the rest, roam and detect times and to
    /// the goal distance.
    /// </summary>
    public float Exceptionally;
    private float currentRoamingCycle;
    private float currentRestTime;
    private float currentDetectTime;
    /// <summary>
    /// Horizontal distance within which a finished look-around turns into a chase.
    /// </summary>
    private float maximumDistance;
    private bool isContanctBox;
    private Survivor survivor;
    /// <summary>
    /// Set once the survivor is seen; it stops OnTriggerStay2D from detecting again until Rest
    /// clears it.
    /// </summary>
    private bool isFind;
    private bool isNearby;
    public State state;
    private void Awake()
    {
        animation = GetComponent<SkeletonAnimation>();
        // The spawn position anchors roaming: goals are measured from firstX and walking keeps y
        // at firstY.
        firstX = transform.localPosition.x;
        firstY = transform.localPosition.y;

        collider = GetComponentInChildren<PolygonCollider2D>();
        rigidBody = GetComponent<Rigidbody2D>();

        maximumDistance = 3;
        isFind = false;
        isNearby = false;
    }

    private void Start()
    {
        // Subscribing here lets OnEvent catch the end of the wake-up animation.
        animation.state.Event += OnEvent;
        // Set before Setting so the first goal lies left of spawn. For example, with firstX 0,
        // RoamingRange 2 and Exceptionally 0, the goal is -2.
        zombieDirection = Context.LEFT;
        Setting();
    }

    /// <summary>
    /// Only Rest and Lie get set up here; any other starting state goes straight to its Check in
    /// Update.
    /// </summary>
    private void Setting()
    {
        switch (state)
        {
            case State.Rest:
                PlaySound(SOUND_DEFAULT);
                CalculateGoalX();
                Rest();
                break;
            case State.Lie:
                range.Sleep();
                break;
        }
    }

    private void OnEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        // The track and event are matched by their string forms, so renaming the Spine animation
        // or its event breaks wake-up.
        if (entry.ToString() == "Wake up")
        {
            if (e.Data.ToString() == "End")
            {
                Rest();
                range.WakeUp();

                // Looks only for solid (non-trigger) colliders on the Trap layer.
                ContactFilter2D contactFilter2D = new ContactFilter2D();
                contactFilter2D.useTriggers = false;
                contactFilter2D.useLayerMask = true;
                contactFilter2D.layerMask = LayerMask.GetMask("Trap");

                // OverlapCollider fills at most four slots and leaves the rest null, hence the
                // null filter below.
                Collider2D[] overlapColliders = new Collider2D[4];
                this.collider.OverlapCollider(contactFilter2D, overlapColliders);

                Collider2D collider = overlapColliders.Where(overlap => overlap != null).FirstOrDefault();
                if (collider != null)
                {
                    IsDied = true;
                    audio.enabled = false;
                    this.collider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                    // After 0.5 seconds, ChangeRigidyBody makes `range` kinematic and unsimulated.
                    Invoke("ChangeRigidyBody", 0.5f);
                    state = State.Lie;
                    animation.AnimationName = "Lie";
                    animation.timeScale = 0.5f;
                    collider.GetComponentInParent<Trap>().Activate();
                    Singleton<SoundManager>.Instance.PlayEffectSound("Effect_Trap_Catch", transform.localPosition);
                }
            }
        }
    }

    /// <summary>
    /// Lie and Attack have no case, so a zombie in those states does nothing per frame.
    /// </summary>
    private void Update()
    {
        switch (state)
        {
            case State.Rest:
                CheckRest();
                break;
            case State.Roaming:
                CheckRoaming();
                break;
            case State.Detect:
                CheckDetect();
                break;
            case State.Chase:
                CheckChase();
                break;
            case State.Hesitate:
                CheckHesitate();
                break;
        }
    }

    /// <summary>
    /// True makes the collider a trigger on a kinematic body so things pass through; false restores
    /// a solid dynamic body.
    /// </summary>
    public void CanPass(bool t)
    {
        collider.isTrigger = t;
        rigidBody.bodyType = t ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
    }

    private void Rest()
    {
        CanPass(false);
        PlaySound(SOUND_DEFAULT);
        isFind = false;
        state = State.Rest;
        animation.loop = true;
        animation.AnimationName = "Stand";
        // RestTime is scaled by 1 up to 1+Exceptionally. For example, RestTime 2, Exceptionally
        // 0.5 and a random value of 0.4 give 2.8 seconds.
        currentRestTime = RestTime + RestTime * UnityEngine.Random.Range(0f, Exceptionally);
    }

    private void CheckRest()
    {
        // A zero RoamingRange never runs the timer, so the zombie stands still until detection.
        if (RoamingRange == 0)
        {
            return;
        }
        currentRestTime -= Time.deltaTime;
        if (currentRestTime <= 0)
        {
            // Faces toward the stored goal before walking.
            zombieDirection = currentGoalX < transform.localPosition.x ? LEFT : RIGHT;
            CheckDirection();
            CalculateRoamingCycle();
            Roaming();
        }
    }

    private void CalculateGoalX()
    {
        // The goal is RoamingRange plus up to Exceptionally tenths of it, to the chosen side. For
        // example, firstX 5, range 2, random 0.5 and RIGHT give 5 + 2.1 = 7.1.
        currentGoalX = firstX + ((RoamingRange + RoamingRange / 10 * UnityEngine.Random.Range(0f, Exceptionally)) * (zombieDirection == LEFT ? -1 : 1));
    }

    private void CheckDirection()
    {
        // LEFT uses the base rotation and RIGHT turns 180 degrees about y to mirror the sprite.
        transform.rotation = Quaternion.Euler(0f, zombieDirection == LEFT ? 0 : 180, 0f);
    }

    private void CalculateRoamingCycle()
    {
        // How long a walk lasts: RestCycle plus up to Exceptionally fifths of it.
        currentRoamingCycle = RestCycle + (RestCycle / 5) * UnityEngine.Random.Range(0f, Exceptionally);
    }

    private void Roaming()
    {
        CanPass(false);
        PlaySound(SOUND_DEFAULT);
        state = State.Roaming;
        animation.loop = true;
        animation.AnimationName = "Walk";
    }

    private void CheckRoaming()
    {
        // A walk ends on timeout, on reaching the goal or on hitting a box, and each of these
        // returns to Rest.
        currentRoamingCycle -= Time.deltaTime;
        if (currentRoamingCycle <= 0)
        {
            Rest();
            return;
        }

        // Walks at 0.5 units per second along y = firstY; the z set here is replaced at once by
        // AdjustZAxis.
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(currentGoalX, firstY, 1), Time.deltaTime / 2);
        AdjustZAxis();

        // Flipping the direction makes CalculateGoalX below pick a goal on the other side of
        // firstX.
        if (isContanctBox)
        {
            if (zombieDirection == LEFT)
            { // left -> right
                zombieDirection = RIGHT;
            }
            else
            { // right -> left
                zombieDirection = LEFT;
            }
        }

        // Arrival means within 0.1 units of the goal.
        if (Tool.Abs(transform.localPosition.x - currentGoalX) < 0.1f || isContanctBox)
        {
            isContanctBox = false;
            CalculateGoalX();
            Rest();
        }

    }
    private void AdjustZAxis()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.2f);
    }

    /// <summary>
    /// The look-around time is DetectTime plus up to Exceptionally thirds of it, counted down in
    /// CheckDetect.
    /// </summary>
    public void Detect()
    {
        CanPass(false);
        PlaySound(SOUND_HESITATE);
        CheckChaseDirection();
        state = State.Detect;
        currentDetectTime = DetectTime + (DetectTime / 3) * UnityEngine.Random.Range(0f, Exceptionally);
        animation.AnimationName = "LookAround";
    }

    private void CheckDetect()
    {
        currentDetectTime -= Time.deltaTime;
        if (currentDetectTime <= 0)
        {
            // CalculateDistance reads `survivor`, which the trigger callbacks set before calling
            // Detect.
            if (CalculateDistance() <= maximumDistance)
            {
                Chase();
            }
            else
            {
                Rest();
            }
        }
    }

    private void CheckChaseDirection()
    {
        // With no survivor known yet, the current facing is kept.
        if (survivor == null)
        {
            return;
        }
        zombieDirection = survivor.gameObject.transform.localPosition.x < transform.localPosition.x ? LEFT : RIGHT;
        CheckDirection();
    }

    private float CalculateDistance()
    {
        return Tool.Abs(survivor.gameObject.transform.localPosition.x - transform.localPosition.x);
    }

    private void Chase()
    {
        CanPass(false);
        PlaySound(SOUND_CHASE);
        state = State.Chase;
        animation.AnimationName = "Run";
    }

    private void CheckChase()
    {
        // Hiding, or leaving the trigger (isNearby cleared on exit), ends the chase.
        if (survivor.IsHide() || !isNearby)
        {
            Hesitate();
            return;
        }

        // Moves toward the survivor's full position, not just its x.
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, survivor.gameObject.transform.localPosition, Time.deltaTime * (1f / ChanseDuration));
        AdjustZAxis();
    }

    private void Hesitate()
    {
        CanPass(false);
        PlaySound(SOUND_HESITATE);
        CheckChaseDirection();
        state = State.Hesitate;
        currentDetectTime = DetectTime + (DetectTime / 3) * UnityEngine.Random.Range(0f, Exceptionally);

        animation.AnimationName = "LookAround";
    }

    private void CheckHesitate()
    {
        // The timer was reset by Hesitate. If the survivor reappears first, the chase resumes at
        // once; otherwise the zombie rests when the timer runs out.
        currentDetectTime -= Time.deltaTime;

        if (survivor.IsHide() || !isNearby)
        {
            if (currentDetectTime <= 0)
            {
                Rest();
            }
        }
        else
        {
            Chase();
        }
    }

    /// <summary>
    /// The body is stopped and the collider made a trigger. Update has no Attack case, so the
    /// zombie stays here until another call changes the state.
    /// </summary>
    public void Attack()
    {
        PlaySound(SOUND_ATTACK);
        state = State.Attack;
        animation.loop = false;
        animation.AnimationName = "Attack";
        range.bodyType = RigidbodyType2D.Kinematic;
        range.velocity = Vector2.zero;
        collider.isTrigger = true;

        AchievementManager.TryUnlock(AchievementName.DieByZombie);
    }

    private void PlaySound(int type)
    {
        // The clip is restarted only when the type changes, so going from Rest to Roaming keeps
        // the same default sound playing.
        if (soundType != type)
        {
            soundType = type;
            audio.clip = zombieSounds[soundType];
            audio.Play();
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (state == State.Lie || IsDied)
        {
            return;
        }

        Tag tag = collider.gameObject.GetComponent<Tag>();
        if (tag == null)
        {
            return;
        }

        if (tag.type == Tag.Type.Survivor)
        {
            // `survivor` is stored even when the view is blocked, so later checks still have a
            // reference.
            survivor = collider.gameObject.GetComponentInParent<Survivor>();
            if (IsThereObstacleBetweenZombieAndTarget(collider))
            {
                return;
            }
            isFind = true;
            isNearby = true;
            Detect();
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        // Re-runs detection each physics step while the survivor is inside the trigger, so one who
        // becomes visible there is still found.
        if (state == State.Lie || isFind || IsDied)
        {
            return;
        }

        Tag tag = collider.gameObject.GetComponent<Tag>();
        if (tag == null)
        {
            return;
        }

        if (tag.type == Tag.Type.Survivor)
        {
            survivor = collider.gameObject.GetComponentInParent<Survivor>();
            if (IsThereObstacleBetweenZombieAndTarget(collider))
            {
                return;
            }
            isFind = true;
            isNearby = true;
            Detect();
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (state == State.Lie || IsDied)
        {
            return;
        }

        Tag tag = collider.gameObject.GetComponent<Tag>();
        if (tag == null)
        {
            return;
        }

        if (tag.type == Tag.Type.Survivor)
        {
            // The chase and hesitate checks read isNearby, so clearing it ends pursuit.
            isNearby = false;
            if (isFind)
            {
                Hesitate();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Runs in every state, unlike the trigger callbacks.
        Tag tag = collision.gameObject.GetComponent<Tag>();
        if (tag == null)
        {
            return;
        }

        if (tag.type == Tag.Type.Box)
        {
            isContanctBox = true;
        }

        if (tag.type == Tag.Type.Trap)
        {
            IsDied = true;
            audio.enabled = false;

            // 궤도를 이탈해서 충돌나는 현상을 방지한다.
            collider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            Invoke("ChangeRigidyBody", 0.5f);

            state = State.Lie;
            animation.AnimationName = "Lie";
            animation.timeScale = 0.5f;
            collision.gameObject.GetComponent<Trap>().Activate();
            Singleton<SoundManager>.Instance.PlayEffectSound("Effect_Trap_Catch", transform.localPosition);
            // Snaps the zombie's x onto the trap it hit.
            transform.localPosition = new Vector3(collision.transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
        }
    }

    /// <summary>
    /// Called only by name through Invoke, so renaming it silently stops the body change.
    /// </summary>
    private void ChangeRigidyBody()
    {
        range.bodyType = RigidbodyType2D.Kinematic;
        range.simulated = false;
    }
    private bool IsThereObstacleBetweenZombieAndTarget(Collider2D target)
    {
        // The line runs from 0.3 above the zombie to 0.3 above the target and ignores the Zombie,
        // Border and Trap layers. Any first hit other than the target, including no hit, counts as
        // blocked.
        return (Physics2D.Linecast(Vector3.up * 0.3f + transform.position, Vector3.up * 0.3f + target.transform.position,
            ~(LayerMask.GetMask("Zombie") | LayerMask.GetMask("Border") | LayerMask.GetMask("Trap")))).collider == target ? false : true;
    }

    /// <summary>
    /// Only a living zombie that is lying can wake. The coroutine is started by its name, "Stand".
    /// </summary>
    public void WakeUp()
    {
        if (IsDied || state != State.Lie)
        {
            return;
        }

        StartCoroutine("Stand");
    }

    private IEnumerator Stand()
    {
        yield return StartCoroutine(Tool.Waitamoment(WakeUpTime));
        // The rest of wake-up happens when this animation fires "End" in OnEvent.
        animation.AnimationName = "Wake up";
    }

    /// <summary>
    /// Unity stores this field by its integer value, so reordering or inserting members changes
    /// what saved scenes load.
    /// </summary>
    public enum State  // 저장 후 Zombie.기본값 0 // State.Lie == 0, State.Rest == 1, State.Chase == 4, State.Hesitate == 5
    {
        Lie,
        Rest,
        Roaming,
        Detect,
        Chase,
        Hesitate,
        Attack
    }
}
