/*
 * Drives a patrolling enemy with a MonsterLove state machine, which binds each state to the
 * methods named State_Enter, State_Update and State_Exit. While not possessed, it alternates
 * between waiting idleTime seconds and walking toward one edge marker, reversing direction on
 * every idle. While possessed, it follows the shared Move input, switches layer, and parents a
 * touching Kimo so Kimo rides along. On death it hides its collider and visual, and a Respawn
 * coroutine restores them after respawnTime and calls Init to start again in Idle.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.InputSystem;
using MonsterLove.StateMachine;

public class EnemyWalker : Enemy
{
    [Header("Props")]
    public float speed;
    public float movingTime;
    public float idleTime;
    public LayerMask targetLayer;
    [Header("References")]
    public GameObject visual;
    public GameObject[] posessedVisual;
    public Animator[] posessedAnimator;
    public GameObject decal;
    public Transform leftEdge;
    public Transform rightEdge;
    public Collider2D col;
    /// <summary>
    /// Patrol limits cached once in Awake as world x positions.
    /// </summary>
    float xMin, xMax;
    [Header("Animation")]
    public Animator animator;
    public string idleAnimName;
    public string movingAnimName;
    public string hitAnimName;
    public string deadAnimName;
    public string[] posessedAnimName;
    [Header("Status")]
    public EnemyState currentState;
    StateMachine<EnemyState> state;
    float timer;
    Rigidbody2D rb2d;
    int startingLayer;
    /// <summary>
    /// Flipped on each Idle entry; because it starts false, the first patrol after Start heads
    /// right.
    /// </summary>
    bool right = false;
    Vector2 dir;
    /// <summary>
    /// Last x value from the Move action's performed callback; it is read only while possessed.
    /// </summary>
    float axisX;

    public enum EnemyState
    {
        None,
        Idle,
        Moving,
        Possessed,
        GettingHit,
        Dead,
        Respawn
    }

    protected override void Awake()
    {
        base.Awake();
        // The callback stays subscribed and stores the x axis even while this enemy is not
        // possessed.
        ServiceLocator.Resolve<GameManager>().inputActions.WispyController.Move.performed += ctx=>{
            axisX = ctx.ReadValue<Vector2>().x;
        };
        rb2d = GetComponent<Rigidbody2D>();
        startingLayer = gameObject.layer;
        xMin = leftEdge.position.x;
        xMax = rightEdge.position.x;

        state = StateMachine<EnemyState>.Initialize(this);
        state.Changed += st=>{
            currentState = st;
        };
    }

    public override void Init()
    {
        base.Init();
        // Restores the layer that possession may have changed.
        gameObject.layer = startingLayer;
        status.health = props.maxHealth;
        // Init runs from Start and again at the end of a respawn, so both paths end in Idle.
        state.ChangeState(EnemyState.Idle);
    }

    void Start()
    {
        Init();
    }

    #region Idle State
    void Idle_Enter()
    {
        timer = 0;
        right = !right;
        animator.SetFloat("speed", 0);
    }

    void Idle_Update()
    {
        timer += Time.deltaTime;
        if(timer >= idleTime)
        {
            state.ChangeState(EnemyState.Moving);
        }
    }
    #endregion

    #region Moving State
    void Moving_Enter()
    {
        animator.SetFloat("speed", 1);
        timer = 0;
        // The direction is fixed for the whole walk; the next Idle entry reverses it.
        dir = right ? Vector2.right:Vector2.left;     
    }

    void Moving_Update()
    {
        Move(dir);
        // Only the edge ahead counts. Heading right with xMax at 5, Idle begins on the first frame
        // x exceeds 5, and the next walk heads left.
        if(right && transform.position.x > xMax || !right && transform.position.x < xMin)
        {
            state.ChangeState(EnemyState.Idle);
        }  
    }


    #endregion

    #region Possessed State
    void Possessed_Enter()
    {
        // Uses the layer from targetLayer while possessed; Possessed_Exit and Init put back the
        // starting layer.
        gameObject.layer = Utilities.LayerMaskToLayer(targetLayer);
        // Index 1 of the possessed arrays is the possessed look; index 0 is shown from
        // OnStartInteract until OnStopInteract.
        posessedVisual[1].SetActive(true);
        posessedAnimator[1].Play(posessedAnimName[1]);
    }
    void Possessed_Update()
    {
        // Input that pushes past an edge is zeroed, while input back toward the range still moves
        // the enemy.
        if(axisX > 0 && transform.position.x > xMax || axisX < 0 && transform.position.x < xMin)
        {
            axisX = 0;
        }
        Move(new Vector2(axisX, 0));
        animator.SetFloat("speed", Mathf.Abs(axisX));
    }
    void Possessed_Exit()
    {
        gameObject.layer = startingLayer;
        posessedVisual[1].SetActive(false);
    }
    #endregion

    #region Dead State
    void Dead_Enter()
    {
        sound.PlaySFX("enemy_die", transform.position, 2);
        col.enabled = false;
        spawner.Spawn("dead", transform.position);
        visual.SetActive(false);
        // Moves straight on to the Respawn state, whose coroutine enter waits respawnTime before
        // restoring the enemy.
        Respawn();
    }

    /// <summary>
    /// Runs as a coroutine because it returns IEnumerator; it ends with Init, which returns the
    /// machine to Idle.
    /// </summary>
    IEnumerator Respawn_Enter()
    {
        yield return new WaitForSeconds(props.respawnTime);
        spawner.Spawn("dead", transform.position);
        col.enabled = true;
        visual.SetActive(true);    
        Init();
    }
    #endregion

    public override void Possess(bool isPossessed)
    {
        base.Possess(isPossessed);
        if(isPossessed)
        {
            state.ChangeState(EnemyState.Possessed);
        }
        else
        {
            state.ChangeState(EnemyState.Idle);
        }
    }

    public override void OnStartInteract()
    { 
        posessedVisual[0].SetActive(true);
        posessedAnimator[0].Play(posessedAnimName[0]);
    }

    public override void OnStopInteract()
    {
        posessedVisual[0].SetActive(false);
    }

    protected override void DoHit(Vector2 sourcePosition)
    {
        base.DoHit(sourcePosition);
        sound.PlaySFX("enemy_hit", sourcePosition, 2);
        spawner.Spawn("hit", sourcePosition);
        // Plays the hit animation only if the base hit left the enemy alive.
        if (!status.dead)
        {
            animator.Play(hitAnimName);
        }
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

    IEnumerator PauseMove(float duration)
    {
        float tempDir = dir.x;
        dir.x = 0;
        yield return new WaitForSeconds(duration);
        dir.x = tempDir;
    }

    void Move(Vector2 dir)
    {
        transform.Translate(dir*speed*Time.deltaTime);
    }

    protected override void OnCollisionWithKimoEnter(KimoController kimo, Vector2 sourcePoint)
    {
        // Parenting lets Kimo ride the possessed walker; otherwise the base collision handling
        // applies.
        if(state.State == EnemyState.Possessed)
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
        if(state.State != EnemyState.Possessed)
        {
            base.OnCollisionWithKimoStay(kimo, sourcePoint);

        }
    }

    protected override void OnCollisionWithKimoExit(KimoController kimo)
    {
        base.OnCollisionWithKimoExit(kimo);
        // Unparents Kimo only if this walker is still its parent, leaving any other parent alone.
        if(kimo.transform.parent == transform)
        {
            kimo.transform.SetParent(null);
        }
    }

    [ContextMenu("Put On Surface")]
    void PutOnSurface()
    {
        // Editor helper: casts up to 5 units down against the Ground layer and places the enemy 1
        // unit above the hit point.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 5, 1 << LayerMask.NameToLayer("Ground"));
        if(hit)
        {
            transform.position =  new Vector2(transform.position.x, hit.point.y + 1);
        }
    }
}
