/*
 * A flying enemy whose behaviour is a MonsterLove state machine, found by name through methods
 * such as Idle_Enter and Possessed_Update. Unpossessed, it waits in Idle for idleDuration, then
 * tweens to a random point within maxMovingRadius of its start. When the tween completes,
 * AfterMove chooses Shooting if Kimo is in range, and Idle otherwise. While possessed, it follows
 * the Move input inside the same circle and carries Kimo when touched. On death it hides, moves
 * back to its spawn position and waits respawnTime in the Respawn state before Init returns it to
 * Idle.
 */
using UnityEngine;
using MonsterLove.StateMachine;
using DG.Tweening;
using UnityEngine.InputSystem;

public class EnemyFlyer : Enemy
{
    [Header("Properties")]
    public float movingSpeed;
    public float controlledMovingSpeed;
    public float idleDuration;
    public float maxMovingRadius;
    public LayerMask targetLayer;
    public float shootingSensorRadius;
    public ShootingParam sparam;

    [Header("References")]
    public GameObject visual;
    public Collider2D col;
    public GameObject posessedVisual;
    
    [Header("Animation")]
    public Animator animator;
    public string idleAnimName;
    public string movingAnimName;
    public string hitAnimName;
    public string attackAnimName;
    public Animator posessedAnimator;
    public string posessedAnimName;

    [Header("Status")]
    public EnemyState currentState;
    /// <summary>
    /// The Changed handler mirrors every transition into currentState. The coroutines and AfterMove
    /// read currentState to bail out once the flyer has been possessed.
    /// </summary>
    StateMachine<EnemyState> state;
    
    float timer;
    int startingLayer;
    Vector2 dir;
    Vector2 startingPoint;
    Vector2 destinationPoint;
    ShooterManager   shooter;
    Vector2 cDestination;
    Vector2 cRefTarget;
    Tweener moveTweener;
    /// <summary>
    /// Holds the last Move value delivered through the performed callback. Only Possessed_Update
    /// reads it.
    /// </summary>
    Vector2  axis;

    [Header("Debug")]
    public bool showGizmos;

    public enum EnemyState { None, Idle, Moving, Shooting, Possessed, GettingHit, Dead, Respawn}

    protected override void Awake()
    {
        base.Awake();
        ServiceLocator.Resolve<GameManager>().inputActions.WispyController.Move.performed += ctx => axis = ctx.ReadValue<Vector2>();
        shooter       = ServiceLocator.Resolve<ShooterManager>();
        // Restored both by Init and by leaving Possessed.
        startingLayer = gameObject.layer;
        // Centre of the wander circle and of the possessed clamp.
        startingPoint = transform.position;
        state         = StateMachine<EnemyState>.Initialize(this);
        state.Changed += st=> currentState = st;
    }

    /// <summary>
    /// Runs from Start and at the end of Respawn_Enter. Either way it ends in Idle.
    /// </summary>
    public override void Init()
    {
        base.Init();
        gameObject.layer = startingLayer;
        status.health    = props.maxHealth;
        state.ChangeState(EnemyState.Idle);
    }

    private void Start()
    {
        Init();
    }

    void Idle_Enter()
    {
        timer = 0;
        animator.CrossFade(idleAnimName, .1f);
        animator.SetFloat("speed", 0);
    }

    void Idle_Update()
    {
        timer += Time.deltaTime;
        if (timer >= idleDuration)
        {
            state.ChangeState(EnemyState.Moving);
        }
    }

    /// <summary>
    /// The tween duration is the distance divided by movingSpeed, which keeps the average speed
    /// constant. For example, a distance of 4 at speed 2 takes 2 seconds. There is no
    /// Moving_Update, because the onComplete callback alone ends this state.
    /// </summary>
    void Moving_Enter()
    {
        destinationPoint = startingPoint + Random.insideUnitCircle * maxMovingRadius;
        float dist = Vector2.Distance(transform.position, destinationPoint);
        moveTweener = transform.DOMove(destinationPoint, dist / movingSpeed).SetEase(Ease.InOutCubic);
        moveTweener.onComplete += AfterMove;
        animator.SetFloat("speed", 1);
    }

    /// <summary>
    /// A coroutine Enter: it plays the attack animation, fires after 1.5 seconds and returns to
    /// Idle 0.5 seconds later. After each wait it checks again, because death or possession can
    /// happen during the wait.
    /// </summary>
    System.Collections.IEnumerator Shooting_Enter ()
    {
        animator.CrossFade(attackAnimName, .1f);
        yield return new WaitForSeconds(1.5f);
        if (status.dead || currentState == EnemyState.Possessed) yield break;
        shooter.Shoot(sparam);
        yield return new WaitForSeconds(.5f);
        if (status.dead || currentState == EnemyState.Possessed) yield break;
        state.ChangeState(EnemyState.Idle);
    }

    /// <summary>
    /// Switches to the layer that targetLayer holds. Killing the wander tween stops it from
    /// fighting the input, and seeding cDestination with the current position avoids a jump.
    /// </summary>
    void Possessed_Enter()
    {
        gameObject.layer = Utilities.LayerMaskToLayer(targetLayer);
        if (moveTweener != null) moveTweener.Kill();
        cDestination = transform.position;
    }

    /// <summary>
    /// The target moves by input times speed times deltaTime, then is clamped to the circle. For
    /// example, with the start at (0,0), a radius of 3 and a target of (4,0), the target becomes
    /// (3,0). SmoothDamp then eases the body toward the target, with cRefTarget carrying its
    /// velocity between frames.
    /// </summary>
    void Possessed_Update()
    {
        cDestination += axis * controlledMovingSpeed * Time.deltaTime;
        Vector2 value = cDestination - startingPoint;
        value = Vector2.ClampMagnitude(value, maxMovingRadius);
        cDestination = startingPoint + value;
        transform.position = Vector2.SmoothDamp(transform.position, cDestination, ref cRefTarget, 0.15f);
        animator.SetFloat("speed", axis.sqrMagnitude);
    }

    void Possessed_Exit()
    {
        gameObject.layer = startingLayer;
    }

    /// <summary>
    /// Respawn here moves the flyer to spawnPosition and enters the Respawn state, whose Enter
    /// waits out respawnTime.
    /// </summary>
    void Dead_Enter()
    {
        sound.PlaySFX("enemy_die", transform.position, 2);
        col.enabled = false;
        spawner.Spawn("dead", transform.position);
        visual.SetActive(false);
        Respawn();
    }

    System.Collections.IEnumerator Respawn_Enter()
    {
        yield return new WaitForSeconds(props.respawnTime);
        spawner.Spawn("dead", transform.position);
        col.enabled = true;
        visual.SetActive(true);
        Init();
    }

    /// <summary>
    /// Ignored if the flyer died or was possessed while the tween ran. The check casts a circle of
    /// shootingSensorRadius a distance of 0.1 to the right, on the Player layer only, and counts
    /// the hit only if it carries a KimoController.
    /// </summary>
    private void AfterMove()
    {
        if (status.dead || currentState == EnemyState.Possessed) return;
        RaycastHit2D hit = Physics2D.CircleCast(transform.position, shootingSensorRadius, Vector2.right, 0.1f, 1 << LayerMask.NameToLayer("Player")); 
        if (hit && hit.transform.GetComponent<KimoController>())
        {
            state.ChangeState(EnemyState.Shooting);
        }
        else
        {
            state.ChangeState(EnemyState.Idle);
        }
    }

    /// <summary>
    /// Base runs first, so status.dead already reflects this hit. The hit animation plays only if
    /// the flyer survived.
    /// </summary>
    protected override void DoHit(Vector2 sourcePosition)
    {
        base.DoHit(sourcePosition);
        sound.PlaySFX("enemy_hit", sourcePosition, 2);
        spawner.Spawn("hit", sourcePosition);
        if (!status.dead)
        {
            animator.Play(hitAnimName);
        }
    }

    /// <summary>
    /// The wander tween is killed before entering Dead, so the body stops where it died.
    /// </summary>
    protected override void Dead()
    {
        base.Dead();
        if (moveTweener != null) moveTweener.Kill();
        state.ChangeState(EnemyState.Dead);
    }

    protected override void Respawn()
    {
        base.Respawn();
        state.ChangeState(EnemyState.Respawn);
    }

    public override void OnStartInteract()
    {
        posessedVisual.SetActive(true);
        posessedAnimator.Play(posessedAnimName);
    }

    public override void OnStopInteract()
    {
        posessedVisual.SetActive(false);
    }

    /// <summary>
    /// Possession uses the Overwrite transition mode. Release goes back to Idle with the default
    /// mode.
    /// </summary>
    public override void Possess(bool isPossessed)
    {
        base.Possess(isPossessed);
        if (isPossessed)
        {
            state.ChangeState(EnemyState.Possessed, StateTransition.Overwrite);
        }
        else
        {
            state.ChangeState(EnemyState.Idle);
        }
    }

    /// <summary>
    /// While possessed, touching Kimo parents it to the flyer so it rides along, and no damage is
    /// dealt.
    /// </summary>
    protected override void OnCollisionWithKimoEnter(KimoController kimo, Vector2 sourcePoint)
    {
        if (state.State == EnemyState.Possessed)
        {
            kimo.transform.SetParent(transform);
        }
        else
        {
            base.OnCollisionWithKimoEnter(kimo, sourcePoint);
        }
    }

    protected override void OnCollisionWithKimoStay(KimoController kimo, Vector2 sourcePoint)
    {
        if (state.State != EnemyState.Possessed)
        {
            base.OnCollisionWithKimoStay(kimo, sourcePoint);
        }
    }

    /// <summary>
    /// Kimo is unparented only if it is still a child of this flyer, so a parent set elsewhere is
    /// left alone.
    /// </summary>
    protected override void OnCollisionWithKimoExit(KimoController kimo)
    {
        base.OnCollisionWithKimoExit(kimo);
        if (kimo.transform.parent == transform)
        {
            kimo.transform.SetParent(null);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (showGizmos)
        {
            GizmosHelper.DrawCircle(transform.position, maxMovingRadius, 15, Color.red);
        }
    }
}
