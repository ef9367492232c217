/*
 * A stationary turret run by a MonsterLove state machine. In Idle it scans around startingPosition
 * every sensorRate seconds for Kimo. While Locking, it turns its head toward Kimo and fires
 * through a brief Shooting state every shootingRate seconds, until Kimo moves more than 0.5 past
 * sensorRadius. When possessed, Kimo coming within 1 unit is frozen at the centre. After 3 seconds
 * Kimo is launched along the head's direction, which the Move input steers. Launching then waits 1
 * second before returning to Possessed. Death and respawn follow the same hide, wait and Init
 * sequence as the other enemies.
 */
using UnityEngine;
using MonsterLove.StateMachine;

public class EnemyLauncher : Enemy
{
    [Header("Properties")]
    public ShootingParam shootingParam;
    public LayerMask playerLayerMask;
    /// <summary>
    /// Seconds between scans while Idle.
    /// </summary>
    public float sensorRate = 1f;
    /// <summary>
    /// Seconds spent aiming before each shot.
    /// </summary>
    public float shootingRate = 3f;
    public float sensorRadius = 5f;
    public float launchForce;

    [Header("References")]
    public Collider2D col;
    public Transform head;
    public GameObject visual;

    [Header("Status")]
    public EnemyState currentState;

    [Header("Debug")]
    public bool showGizmos;

    public enum EnemyState { None, Idle, Locking, Shooting, Launching, Possessed, GettingHit, Dead, Respawn }

    StateMachine<EnemyState> state;
    ShooterManager shooter;
    Vector2 startingPosition;
    float          timer;
    Transform      kimoT;
    float          headSpeed;
    Quaternion     refRot;
    /// <summary>
    /// Head angle in degrees, shared by Locking and Possessed, so a possessed turret starts
    /// steering from its last aim.
    /// </summary>
    float          rotZ;
    Vector2        axis;
    /// <summary>
    /// True while Kimo is held frozen at the centre, waiting to be launched.
    /// </summary>
    public bool     eatKimo;
    bool           launchButton;

    protected override void Awake()
    {
        base.Awake();
        shooter        = ServiceLocator.Resolve<ShooterManager>();
        PlayerInputActions actions = ServiceLocator.Resolve<GameManager>().inputActions;
        actions.WispyController.Move.performed += ctx => axis = ctx.ReadValue<Vector2>();
        actions.KimoController.Grapple.performed += ctx =>
        {
            float value = ctx.ReadValue<float>();
            launchButton = value > 0.5f;
        };
        state          = StateMachine<EnemyState>.Initialize(this);
        state.Changed += st=> currentState = st;
        startingPosition = transform.position;
    }

    public override void Init()
    {
        base.Init();
        status.health = props.maxHealth;
        state.ChangeState(EnemyState.Idle);
    }

    private void Start()
    {
        Init();
    }

    void Shoot()
    {
        shooter.Shoot(shootingParam);
    }

    protected override void DoHit(Vector2 sourcePosition)
    {
        base.DoHit(sourcePosition);
        sound.PlaySFX("enemy_hit", sourcePosition, 2);
        spawner.Spawn("hit", sourcePosition);
    }

    protected override void Dead()
    {
        base.Dead();
        state.ChangeState(EnemyState.Dead);
    }

    protected override void Respawn()
    {
        base.Respawn();
        state.ChangeState(EnemyState.Respawn);
    }

    public override void Possess(bool isPossessed)
    {
        base.Possess(isPossessed);
        if (isPossessed)
        {
            state.ChangeState(EnemyState.Possessed);
        }
        else
        {
            state.ChangeState(EnemyState.Idle);
        }
    }

    void Idle_Enter()
    {
        col.enabled = true;
        timer = 0;
    }

    /// <summary>
    /// The timer resets only when no Kimo is found, so with a sensorRate of 1 the area is scanned
    /// once per second until a target appears.
    /// </summary>
    void Idle_Update()
    {
        timer += Time.deltaTime;
        if (timer >= sensorRate)
        {
            RaycastHit2D hit = Physics2D.CircleCast(startingPosition, sensorRadius, Vector2.one, 0.1f, playerLayerMask);
            if (hit)
            {
                KimoController kimo = hit.transform.GetComponent<KimoController>();
                if (kimo)
                {
                    kimoT = kimo.transform;
                    state.ChangeState(EnemyState.Locking);
                    return;
                }
            }
            timer = 0;
        }
    }

    void Locking_Enter()
    {
        timer = 0;
    }

    /// <summary>
    /// The target is dropped if its transform no longer exists. Atan2 gives the aim angle, so a
    /// direction of (0,1) gives 90 degrees. Lerping 10 percent per frame eases the head toward that
    /// angle.
    /// </summary>
    void Locking_Update()
    {
        if (!kimoT)
        {
            state.ChangeState(EnemyState.Idle);
            return;
        }

        Vector2 dir    = (Vector2)kimoT.position - startingPosition;
        dir.Normalize();
        rotZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        head.rotation = Quaternion.Lerp(head.rotation, Quaternion.Euler(0,0,rotZ), 0.1f);

        timer += Time.deltaTime;
        if (timer >= shootingRate)
        {
            state.ChangeState(EnemyState.Shooting);
        }
        else if (Vector2.Distance(startingPosition, kimoT.position) > sensorRadius + 0.5f)
        {
            state.ChangeState(EnemyState.Idle);
        }
    }

    void Shooting_Enter()
    {
        timer = 0;
    }

    /// <summary>
    /// Fires once after a little more than 0.1 seconds and returns to Locking, whose Enter resets
    /// the timer. Shots are therefore about shootingRate plus 0.1 seconds apart.
    /// </summary>
    void Shooting_Update()
    {
        timer += Time.deltaTime;
        if (timer > 0.1f)
        {
            Shoot();
            state.ChangeState(EnemyState.Locking);
        }
    }

    /// <summary>
    /// Respawn moves the turret to spawnPosition and enters the Respawn state, which waits
    /// respawnTime before Init.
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
    /// Kimo is looked up here because kimoT is unset if the turret never locked on.
    /// </summary>
    void Possessed_Enter()
    {
        col.enabled = false;
        kimoT = ServiceLocator.Resolve<KimoController>().transform;
    }

    void Possessed_Update()
    {
        if (eatKimo) 
        {
            // The timer was zeroed when Kimo was caught, so launch comes 3 seconds after capture.
            // The launch velocity is the head's facing times launchForce, so a head at 90 degrees
            // with a force of 10 gives (0,10).
            timer += Time.deltaTime;
            if (timer >= 3)
            {
                KimoController kimo = kimoT.GetComponent<KimoController>();
                kimo.ResetInput();
                kimo.Freeze(false);
                kimo.Rolling();
                kimo.Jump(head.rotation * Vector2.right * launchForce);
                // Cleared before the state change, so Possessed_Exit does not unfreeze Kimo a
                // second time.
                eatKimo = false;
                state.ChangeState(EnemyState.Launching);
            }
        }
        else
        {
            // Within 1 unit the player is frozen at the turret centre.
            if (Vector2.Distance(startingPosition, kimoT.position) < 1f)
            {
                kimoT.GetComponent<KimoController>().Freeze(true);
                kimoT.position  = startingPosition;
                eatKimo         = true;
                timer           = 0;
            }
        }

        // Each frame turns the head by 5 degrees per unit of horizontal input. Positive x turns it
        // clockwise.
        rotZ -= axis.x * 5;
        head.rotation = Quaternion.Lerp(head.rotation, Quaternion.Euler(0,0,rotZ), 0.1f);
    }

    /// <summary>
    /// When possession ends while Kimo is held, Kimo is released in place instead of being left
    /// frozen.
    /// </summary>
    void Possessed_Exit()
    {
        if (eatKimo)
        {
            KimoController kimo = kimoT.GetComponent<KimoController>();
            kimo.ResetInput();
            kimo.Freeze(false);
        }
        eatKimo = false;
    }

    void Launching_Enter()
    {
        timer = 0;
    }

    /// <summary>
    /// After 1 second Possessed is entered again, so Kimo has that second to leave the 1-unit
    /// capture range.
    /// </summary>
    void Launching_Update()
    {
        timer += Time.deltaTime;
        if (timer >= 1)
        {
            state.ChangeState(EnemyState.Possessed);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (showGizmos)
        {
            GizmosHelper.DrawCircle(transform.position, sensorRadius, 15, Color.red);
        }
    }
}
