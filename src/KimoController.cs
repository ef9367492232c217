/*
 * Drives the player character with a MonsterLove state machine, whose states map to methods named
 * after them with _Enter, _Update and _Exit, picked up by Initialize(this) in Awake. Input System
 * callbacks only set flags in the input struct. Normal_Update then runs in a fixed order each
 * frame: physics sensors, this class's Sensors, gravity, PlayerInputResponse, the physics move and
 * the animation. PlayerInputResponse handles walking, jumping and attacks, and switches to the
 * dash, grapple, stomp or teleport states, which move the body themselves and then return to
 * Normal. Other objects call public methods for damage, healing, pausing, respawn and death, and
 * collision and trigger events are passed on to components on the other object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.U2D;

/// <summary>
/// Implements IBulletHittable so a bullet hit takes the same GettingHit path as contact damage.
/// </summary>
public class KimoController : MonoBehaviour, IBulletHittable {
    /// <summary>
    /// Each value except None names a group of state methods below; None has none here, so Freeze
    /// and Pause use it to stop all per-frame control.
    /// </summary>
    public enum KimoState {
        None,
        Normal,
        BackOff,
        Dashing,
        Rolling,
        Stomping,
        Grapple,
        PostGrapple,
        Teleport,
        GettingHit,
        HitSpike,
        PutByWispy,
        Dead
    }

    [System.Serializable]
    public struct InputState
    {
        public Vector2 axis;
        public bool jumpPress;
        public bool jumpRelease;
        public bool dash;
        public bool attack;
        public bool grapplePress;
        public bool grappleRelease;
        public bool teleport;
        /// <summary>
        /// Clears only the button flags and leaves axis alone, so a held stick keeps steering after
        /// each frame's reset.
        /// </summary>
        public void Reset()
        {
            jumpPress = false;
            jumpRelease = false;
            attack = false;
            dash = false;
            grapplePress = false;
            grappleRelease = false;
            teleport = false;
        }
    }
    [System.Serializable]
    public class KimoProperties
    {
        public int health = 3;
        public void Reset()
        {
            health = 3;
        }
    }
    [System.Serializable]
    public class KimoAbility
    {
        public bool doubleJump;
        public bool wallJump;
        public bool dash;
        public bool stomp;
        public bool grapple;
        public bool teleport;

        public void Reset()
        {
            doubleJump = false;
            wallJump = false;
            dash = false;
            stomp = false;
            grapple = false;
            teleport = false;
        }
    }
    [System.Serializable]
    public struct KimoMovementStatus
    {
        /// <summary>
        /// vulnerable is false while the Invulnerable coroutine runs, and GetDamage ignores hits
        /// during that time.
        /// </summary>
        public bool vulnerable;
        public bool dead;
        public bool facingRight;

        public bool canMove;
        public bool canSpin;
        public bool canAttack;
        public bool canDash;
        public bool canDoubleJump;

        public bool isSpinning;
        public bool isDashing;
        public bool isWallJumping;
        public bool isAttacking;
        public bool freezeX;
    }

    [TextArea]
    public string note;

    [Header("Properties")]
    public float movingSpeed;
    public float gravity;
    public float maxVelocityDown;
    public float jumpForce;
    public float groundMoveResponse;
    public float airMoveResponse;
    public float attackRate;
    public LayerMask attackLayer;
    public float backOffAttackForce;
    
    [Header("Ability Properties")]
    public float dashForce;
    public float dashDuration;
    public float stompInitTime;
    public float stompPower;
    public AnimationCurve backOffCurve;
    /// <summary>
    /// Seconds BackOff_Update takes to reach the end of backOffCurve.
    /// </summary>
    private float backOfftime = 0.25f;
    private float grappleProgress;
    private float grappleTime;
    private Vector2 startGrapplePos;
    private Vector2 endGrapplePos;
    private float grappleDistance;
    /// <summary>
    /// Written by Grapple_Enter as 1/grappleTime; Grapple_Update computes the same rate itself
    /// rather than reading this.
    /// </summary>
    public float grappleSpeedRate;
    private float postGrappleTimer;
    /// <summary>
    /// Index into points of the target GrappleSensor chose; Grapple_Enter reads it, so it must be
    /// in range when a grapple starts.
    /// </summary>
    private int activeGrappleID;
    public AnimationCurve grappleCurve;
    private float stompTimer;
    private bool stomped;
    private Vector2 backOffDir;
    private float backOfftimer;
    private Vector2 backOffStartPos;
    private Vector2 backOffTargetPos;
    private Vector2 teleportPos;
    private float teleportTimer;
    private bool teleported;
    /// <summary>
    /// Used both before the jump to the bullet and again before returning to Normal, so a teleport
    /// lasts about twice this.
    /// </summary>
    private float teleportDelay = 0.25f;


    [Header("References")]
    public PhysicsBase physics;
    public KimoVisual visual;
    public Spawner spawner;
    public PlayerInputActions inputAction;


    /// <summary>
    /// Grapple points this class reads and counts; grappling needs at least one entry.
    /// </summary>
    public List<GrapplePoint> points = new List<GrapplePoint>();
    /// <summary>
    /// Grapple travel speed in units per second; Grapple_Enter divides the distance by it.
    /// </summary>
    public float grappleSpeed = 2f;



    /// <summary>
    /// SmoothDamp velocity memories, one for air X movement and one for the 2D ground velocity;
    /// they must persist between frames for the damping to work.
    /// </summary>
    private float velRefX;
    private Vector2 velRef;

    private float inputX;



    /// <summary>
    /// Parent at Awake, restored by SetParent(null).
    /// </summary>
    private Transform parent;

    [Header("Stats")]
    public KimoProperties properties;

    public KimoState currentState;
    public KimoMovementStatus status;
    public KimoAbility ability;
    InputState input;

    StateMachine<KimoState> state;


    /// <summary>
    /// Respawn point given to PutByWispy; the body drops onto it from 5 units above.
    /// </summary>
    private Vector2 lastSavePos;


    private GameManager gm;
    private WispyController wispy;
    private CameraSM cam;
    private SoundManager sound;
    private HUD hud;

    /// <summary>
    /// Sets up physics, input callbacks, services and the state machine; StartControl later moves
    /// the machine to Normal.
    /// </summary>
    private void Awake() {
        parent = transform.parent;

        physics.Init();


        inputAction = new PlayerInputActions();
        inputAction.KimoController.Move.performed += ctx => input.axis = ctx.ReadValue<Vector2>();
        // One float drives both flags: above 0.5 is a press, below 0.5 a release. The press time
        // is stamped for the landing jump buffer in Sensors.
        inputAction.KimoController.Jump.performed += ctx => {
            float value = ctx.ReadValue<float>();
            input.jumpPress = value > 0.5f;
            if (input.jumpPress)
                physics.collisions.jumpPressTime = Time.time;
            input.jumpRelease = value < 0.5f;
        };
        inputAction.KimoController.Attack.performed += ctx => input.attack = true;
        inputAction.KimoController.Dash.performed += ctx => input.dash = true;
        // Same press and release split as jump, at the same 0.5 threshold.
        inputAction.KimoController.Grapple.performed += ctx => {
            float value = ctx.ReadValue<float>();
            input.grapplePress = value > 0.5f;
            input.grappleRelease = value < 0.5f;
        };
        inputAction.KimoController.Teleport.performed += ctx => input.teleport = true;

        gm = ServiceLocator.Resolve<GameManager>();
        wispy = ServiceLocator.Resolve<WispyController>();
        hud = ServiceLocator.Resolve<HUD>();
        cam = ServiceLocator.Resolve<CameraSM>();
        sound = ServiceLocator.Resolve<SoundManager>();


        visual.Init();
        spawner.Init();


        state = StateMachine<KimoState>.Initialize(this);
        // Mirrors the state into the public field so the live state shows in the inspector.
        state.Changed += st => {
            currentState = st;
        };
    }

    private void OnEnable() {
        inputAction.Enable();
    }


    private void OnDisable() {
        inputAction.Disable();
    }

    private void Start() {
    }



    /// <summary>
    /// Stores the ability object itself; KimoAbility is a class, so later changes the caller makes
    /// to it apply here too. Only health is copied from the maximum properties.
    /// </summary>
    public void Init(KimoProperties maxProperties, KimoAbility ability) {
        status.vulnerable = true;
        status.canAttack = true;
        status.facingRight = true;
        this.ability = ability;

        properties.health = maxProperties.health;
    }

    public void ResetInput() {
        input.Reset();
    }



    /// <summary>
    /// A null target puts Kimo back under the parent recorded in Awake.
    /// </summary>
    public void SetParent(Transform target) {
        if (target != null) {
            transform.SetParent(target);
        } else {
            transform.SetParent(parent);
        }
    }

    public void SetPosition(Vector2 pos) {
        transform.position = pos;
    }

    public Vector2 GetAxis() {
        return input.axis;
    }

    public Vector2 GetDirection() {
        if (!status.facingRight) return Vector2.left;
        return Vector2.right;
    }

    /// <summary>
    /// Hands control to the player by entering Normal.
    /// </summary>
    public void StartControl() {
        state.ChangeState(KimoState.Normal);
    }



    /// <summary>
    /// Eases the rotation 70% of the way each frame toward the ground slope when it is under 40
    /// degrees, otherwise toward the touched wall, otherwise upright. Vector2.Angle has no sign, so
    /// the z of the cross product decides between a clockwise and a counterclockwise tilt.
    /// </summary>
    private void SurfaceRotation() {
        if (physics.collisions.isGrounded && Vector2.Angle(Vector2.up, physics.GetSurfaceNormal()) < 40f) {
            float angle = Vector2.Angle(Vector2.up, physics.GetSurfaceNormal());
            if (Vector3.Cross(Vector2.up, physics.GetSurfaceNormal()).z < 0) {
                angle = -angle;
            }
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, angle), 0.7f);
        } else if (physics.collisions.isTouchWall) {
            float angle = Vector2.Angle(Vector2.up, physics.GetSideNormal());
            if (Vector3.Cross(Vector2.up, physics.GetSideNormal()).z < 0) {
                angle = -angle;
            }
            float finalAngle = physics.collisions.isTouchLeft ? 90 + angle : angle - 90;

            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, finalAngle), 0.7f);
        } else {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, 0.7f);
        }
    }


    // Sensors that use physics collisions info
    private void Sensors() {

        // The landing sound plays once, because isGroundedPrev is false only on the first grounded
        // frame.
        if (physics.collisions.isGrounded) {
            if (!physics.collisions.isGroundedPrev) {
                sound.PlaySFX("kimo_land", transform.position, 2);
                // Jump buffering: a jump pressed up to 0.2 s before landing is replayed on
                // landing. Example: pressed at 3.85, grounded at 4.0, and 3.85 >= 3.8, so the jump
                // fires on landing.
                if (physics.collisions.jumpPressTime >= physics.collisions.groundedTime - 0.2f) {
                    input.jumpPress = true;
                }
            }
        }
        //avoid facing right when touching right wall, otherwise get error
        else if (physics.collisions.isTouchWall) {
            status.facingRight = physics.collisions.isTouchLeft ? true : false;
        }



        // Ground or wall contact refills dash and double jump; nothing refills them in open air.
        if (physics.collisions.isGrounded || physics.collisions.isTouchWall) {
            status.canDash = true;
            status.canDoubleJump = true;
        }

        // Runs whenever Sensors does, including in Dashing, Stomping and GettingHit, so the
        // grapple target keeps updating there.
        GrappleSensor();
    }

    // player's reactions based on above sensors and inputs
    private void PlayerInputResponse() {
        // Cleared each frame and set only on the frame a wall jump fires.
        status.isWallJumping = false;

        // player can flip only if they are not touching wall
        if (!physics.collisions.isTouchRight && !physics.collisions.isTouchLeft && !status.isDashing) {
            if (input.axis.x > 0) {
                status.facingRight = true;
            }
            if (input.axis.x < 0) {
                status.facingRight = false;
            }
        }



        //normal movement
        inputX = input.axis.x * movingSpeed;

        if (physics.collisions.isGrounded) {
            // Walking follows the surface tangent. SignedAngle gives the normal's tilt θ, and (cos
            // θ, sin θ) is perpendicular to the normal. Flat ground gives θ = 0 and a target of
            // (inputX, 0); θ = 30 gives about (0.87, 0.5) times inputX, so walking right climbs
            // the slope.
            float angle = Vector2.SignedAngle(Vector2.up, physics.GetSurfaceNormal());

            Vector2 targetVel = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad),
                                            Mathf.Sin(angle * Mathf.Deg2Rad)) * inputX;

            // On the landing frame an upward target speed is set at once instead of being eased
            // from the falling speed.
            if (!physics.collisions.isGroundedPrev
                && targetVel.y > 0f) {
                physics.velocity.y = targetVel.y;
            }


            physics.velocity = Vector2.SmoothDamp(physics.velocity, targetVel, ref velRef, groundMoveResponse);
        } else {
            physics.velocity.x = Mathf.SmoothDamp(physics.velocity.x, inputX, ref velRefX, airMoveResponse);
        }

        // Against a wall, falling speed is limited to 5 when wall jump is unlocked, giving a wall
        // slide, and horizontal speed stays within 2 either way.
        if (physics.collisions.isTouchLeft || physics.collisions.isTouchRight) {
            if (ability.wallJump)
                physics.velocity.y = Mathf.Max(-5, physics.velocity.y);
            physics.velocity.x = Mathf.Clamp(physics.velocity.x, -2, 2);
        }

        if (physics.collisions.isGrounded) {
            // Pushing into a wall while grounded zeroes vertical speed, so the push adds no
            // vertical motion.
            if (inputX > 0 && physics.collisions.isTouchRight || inputX < 0 && physics.collisions.isTouchLeft) {
                physics.velocity.y = 0;
            }
        }



        // Cases are checked in order: ground, left wall, right wall, the 0.2 s coyote window, then
        // double jump. Wall jumps push away from the wall at full force across and 85% up; the
        // double jump uses 70% and uses up the charge.
        if (input.jumpPress) {
            if (physics.collisions.isGrounded) {
                    Jump(new Vector2(physics.velocity.x, jumpForce));
            } else if (physics.collisions.isTouchLeft && ability.wallJump) {
                status.isWallJumping = true;
                Jump(new Vector2(jumpForce, jumpForce * 0.85f));
            } else if (physics.collisions.isTouchRight && ability.wallJump) {
                status.isWallJumping = true;
                Jump(new Vector2(-jumpForce, jumpForce * 0.85f));
            } else if (physics.collisions.coyoteTime < 0.2f) {
                // Player jump if just leaving grounded within amount of time
                Jump(new Vector2(physics.velocity.x, jumpForce));
            } else if (ability.doubleJump && status.canDoubleJump) {
                // Player double jump midair
                Jump(new Vector2(physics.velocity.x, jumpForce * 0.7f));
                status.canDoubleJump = false;
            }
        }

        // Releasing jump while rising halves the upward speed for a short hop, so 10 becomes 5. A
        // release counts only on the frame it arrives, since the reset below clears it.
        if (physics.velocity.y > 0) {
            if (input.jumpRelease) {
                physics.velocity.y *= 0.5f;
            }
        }


        // Needs the cooldown flag from DoAttack to be set, and is blocked during a dash.
        if (input.attack && status.canAttack && !status.isDashing) {
            Attack();
        }

        // Changing States
        if (ability.dash && input.dash && status.canDash &&
                !physics.collisions.isTouchLeft && !physics.collisions.isTouchRight && !status.isDashing && input.axis.y > -0.5f) {

            state.ChangeState(KimoState.Dashing);
            return;
        } else if (ability.grapple && (input.grapplePress)
            && points.Count > 0) {

            state.ChangeState(KimoState.Grapple);
            input.grapplePress = false;
            return;
        } else if (ability.stomp && input.dash && status.canDash
            && input.axis.y < -0.5f && Mathf.Abs(input.axis.x) < 0.5f && !physics.collisions.isGrounded) {
            state.ChangeState(KimoState.Stomping);
            return;
        }
        else if (ability.teleport && input.teleport && wispy.IsReadyToTeleport()) {
            state.ChangeState(KimoState.Teleport);
            return;
        }


        // Visual = SLIDING TO WALL
        if (!physics.collisions.isTouchWallPrev && physics.collisions.isTouchWall) {
            // Starts the wall-slide visual only on the first frame of wall contact.
            visual.WallJump(physics.collisions);
        }

        // Caps Down Velocity
        if (physics.velocity.y < maxVelocityDown) {
            physics.velocity.y = maxVelocityDown;
        }





        // RESET INPUT
        input.Reset();



        //visual
        SurfaceRotation();
    }



    // player's reactions based on above sensors
    private void RollingResponse() {
        // A roll ends on any contact with ground, a wall or the ceiling.
        if (physics.collisions.isGrounded || physics.collisions.isTouchWall || physics.collisions.isTouchTop) {
            state.ChangeState(KimoState.Normal);
        }
    }





    /// <summary>
    /// Sets the velocity outright rather than adding to it. Setting coyoteTime to 1, above the 0.2
    /// s window, stops a coyote jump from following this one.
    /// </summary>
    public void Jump(Vector2 jumpVelocity) {
        sound.PlaySFX("kimo_jump", transform.position, 2);
        physics.velocity = jumpVelocity;
        physics.collisions.coyoteTime = 1f;
    }


    private void Attack() {
        StartCoroutine(DoAttack());
    }

    /// <summary>
    /// Locks out further attacks until the swing and attackRate have passed; hit checks run only in
    /// the last part of the swing.
    /// </summary>
    IEnumerator DoAttack() {
        status.canAttack = false;
        status.isAttacking = true;

        sound.PlaySFX("kimo_attack", transform.position, 2);

        float attackCollisionRadius = 1.5f;
        float attackDuration = 0.2f;
        // Normalizing gives a length of 1, or 0 when the stick is at rest.
        Vector3 dir = new Vector3(input.axis.x, input.axis.y, 0).normalized;

        // On the ground the swing cannot aim downward.
        if (physics.collisions.isGrounded) {
            dir.y = Mathf.Max(0, dir.y);
        }

        // Only a zero direction falls under 0.5, for example the stick held straight down while
        // grounded, which becomes (0, 0) above; the swing then uses the facing side.
        if (dir.sqrMagnitude < 0.5f) {
            dir.x = status.facingRight ? 1 : -1;
        }


        RaycastHit2D hit;

        // Angle of the aim's absolute value from the right, 0 to 90. A Y rotation of 180 mirrors
        // left swings, and a downward aim subtracts 90. Aim (0.71, -0.71) gives angle 45 and Z of
        // -45; straight right gives (0, 0, 0).
        float angle = Vector2.Angle(new Vector3(Mathf.Abs(dir.x), Mathf.Abs(dir.y), 0), Vector2.right);

        float sliceRotY = dir.x < 0 ? 180 : 0;
        float sliceRotZ = dir.y < 0 ? angle - 90 : angle;
        // A purely vertical aim points the slash up or down and mirrors it by facing.
        if (dir.x == 0) {
            if (dir.y < 0 && dir.x == 0) {
                sliceRotY = status.facingRight ? 0 : 180;
                sliceRotZ = -90;
            } else {
                sliceRotY = status.facingRight ? 0 : 180;
                sliceRotZ = 90;
            }
        }
        visual.PlaySlash(new Vector3(0, sliceRotY, sliceRotZ));




        // The hit circle is centred 1.5 units along the aim.
        dir *= 1.5f;

        // After the 0.15 s wind-up only 0.05 s of the 0.2 s remains, so hit checks run for only a
        // few frames.
        yield return new WaitForSeconds(0.15f);
        attackDuration -= 0.15f;


        while (attackDuration > 0) {
            attackDuration -= Time.deltaTime;

            // Casts the 1.5-radius circle 0.1 units toward (1, 1); the first collider on
            // attackLayer ends the swing.
            hit = Physics2D.CircleCast(transform.position + dir,
                                            attackCollisionRadius,
                                            Vector3.one,
                                            0.1f, attackLayer);

            if (hit) {

                IHittable hittable = hit.transform.GetComponent<IHittable>();


                if (hittable != null) {
                    // Hitting an Enemy also charges wispy with 15 energy.
                    if (hit.transform.GetComponent<Enemy>()) {
                        wispy.AddEnergy(15);
                    }

                    hittable.Hit(hit.point);
                    spawner.Spawn("hit_light", hit.point);
                    GameObject slash = spawner.Spawn("slash", hit.point);

                    Vector3 hitDir = hit.point - (Vector2)transform.position;
                    hitDir.Normalize();

                    float rotZ = Mathf.Atan2(hitDir.y, hitDir.x) * Mathf.Rad2Deg;
                    // Points the slash effect along the hit direction, turned by a random whole 80
                    // to 109 degrees.
                    slash.transform.rotation = Quaternion.Euler(0f, 0f, rotZ - Random.Range(80, 110));


                    cam.ScreenShake(0.1f, 0.02f, 0.3f);
                }

                // Recoil applies to any collider on attackLayer, hittable or not. dir has length
                // 1.5 here, so the push is 1.5 times backOffAttackForce.
                physics.velocity = backOffAttackForce * -dir;

                break;
            }
            DebugDraw.DrawCircle(transform.position + dir, attackCollisionRadius,
                                    Color.red, 20, Time.deltaTime);
            yield return null;
        }

        // Cooldown of attackRate before another attack is allowed.
        yield return new WaitForSeconds(attackRate);
        status.isAttacking = false;
        status.canAttack = true;
    }


    /// <summary>
    /// Picks the grapple point nearest an aim segment running 3.5 to 10.5 units out from Kimo,
    /// along the stick or along the facing side when the stick is near rest. It then marks only
    /// that point active.
    /// </summary>
    private void GrappleSensor() {
        if (points.Count <= 0) return;
        const float GRAPPLE_RAY_DISTANCE = 7;

        Vector2 aimDirection = Vector2.zero;

        // A sqrMagnitude above 0.5 means a stick length above about 0.71.
        if (input.axis.sqrMagnitude > 0.5f) {
            aimDirection = new Vector2(input.axis.x, input.axis.y).normalized;
        } else {
            aimDirection.x = status.facingRight ? 1 : -1;
        }

        Vector2 point1 = (Vector2)transform.position + aimDirection * GRAPPLE_RAY_DISTANCE * 0.5f;
        Vector2 point2 = (Vector2)transform.position + aimDirection * GRAPPLE_RAY_DISTANCE * 1.5f;

        Debug.DrawLine(point1, point2, Color.cyan);

        if (points.Count == 1) {
            activeGrappleID = 0;
        } else {
            // Starting at 100 means a point 100 or more units from the segment is never chosen; if
            // none is closer, the previous index stays.
            float minDistance = 100f;
            for (int i = 0; i < points.Count; i++) {
                float distance = Vector2.Distance(points[i].transform.position,
                                                    Utilities.ProjectPointOnLineSegment(point1, point2, points[i].transform.position));
                if (distance < minDistance) {
                    activeGrappleID = i;
                    minDistance = distance;
                }
            }
        }


        for (int i = 0; i < points.Count; i++) {
            if (i == activeGrappleID) {
                points[i].SetActive(true);
            } else {
                points[i].SetActive(false);
            }
        }
    }



    public void Rolling() {
        state.ChangeState(KimoState.Rolling);
    }


    /// <summary>
    /// Damage comes first; the knockback and hit state follow only when GetDamage reports a hit
    /// Kimo survives.
    /// </summary>
    public void GettingHit(Vector2 sourcePoint) {
        if (!GetDamage()) return;
        cam.ScreenShake(0.3f, 0.02f, 1f);
        BackOff(sourcePoint);
        state.ChangeState(KimoState.GettingHit);
    }
    /// <summary>
    /// A survivable spike hit enters HitSpike, which calls GameOver with FromHit; a fatal one goes
    /// through Dead instead.
    /// </summary>
    public void GettingHitSpike() {
        if (!GetDamage()) return;
        cam.ScreenShake(0.3f, 0.02f, 1f);
        state.ChangeState(KimoState.HitSpike);
    }

    /// <summary>
    /// Returns true only when a hit was taken and health stays above zero. While invulnerable it
    /// does nothing. At zero or below it clamps health to 0, runs Dead and returns false so callers
    /// skip their reactions, for example health 1 going to 0.
    /// </summary>
    private bool GetDamage() {
        if (!status.vulnerable) return false;

        sound.PlaySFX("kimo_hit", transform.position, 2);

        properties.health--;

        hud.UpdateHealth(properties.health);

        if (properties.health <= 0) {
            properties.health = 0;
            Dead();
            return false;
        }

        // Blinking and invulnerability share the same 1.4 s.
        visual.Blinking(1.4f);

        StartCoroutine(Invulnerable(1.4f));

        return true;
    }

    IEnumerator Invulnerable(float duration) {
        status.vulnerable = false;

        yield return new WaitForSeconds(duration);

        status.vulnerable = true;
    }

    /// <summary>
    /// Knocks Kimo away at speed 12 along the normal of the first collider that the line from Kimo
    /// to the source crosses. If nothing is crossed the normal is zero, so the velocity becomes
    /// zero.
    /// </summary>
    private void BackOff(Vector2 sourcePoint) {
        RaycastHit2D ray = Physics2D.Linecast(transform.position, sourcePoint);
        Vector3 normal = ray.normal;

        if (ray) {
            normal = ray.normal;
        }

        physics.velocity = normal.normalized * 12f;
    }

    /// <summary>
    /// Caps health at the maximum in the current save data: health 2 plus 5 with a maximum of 3
    /// gives 3.
    /// </summary>
    public void AddHealth(int amount) {
        properties.health = Mathf.Min(properties.health + amount,
                                        gm.currentData.currentSaveData.maxKimoProperties.health);
        hud.UpdateHealth(properties.health);
    }

    public void ChangeForce(Vector2 dir) {
        physics.velocity = dir;
    }
    /// <summary>
    /// Stores the direction that BackOff_Enter uses to place its target.
    /// </summary>
    public void BackOffOnShoot(Vector2 dir) {
        backOffDir = dir;
        state.ChangeState(KimoState.BackOff);
    }
    /// <summary>
    /// Unlike Pause, this switches from whatever state is current.
    /// </summary>
    public void Freeze(bool freeze) {
        if (freeze) {
            state.ChangeState(KimoState.None);
        } else {
            state.ChangeState(KimoState.Normal);
        }
    }





    public void PutByWispy(Vector2 lastSavePos) {
        this.lastSavePos = lastSavePos;
        state.ChangeState(KimoState.PutByWispy);
    }




    /// <summary>
    /// Destroy inside Dead_Enter takes effect only after the frame, so GameOver on the next line
    /// still runs.
    /// </summary>
    private void Dead() {
        sound.PlaySFX("kimo_die", transform.position, 2);
        cam.ScreenShake(0.3f, 0.02f, 1f);
        status.dead = true;
        state.ChangeState(KimoState.Dead);
        gm.GameOver(GameManager.StartType.FromDead);
    }






    /// <summary>
    /// Only moves between Normal and None, so pausing leaves a dash, grapple or other state
    /// running.
    /// </summary>
    public void Pause(bool pause) {
        if (pause) {
            if (state.State == KimoState.Normal) {
                state.ChangeState(KimoState.None);
            }
        } else {
            if (state.State == KimoState.None) {
                state.ChangeState(KimoState.Normal);
            }
        }
    }


    /// <summary>
    /// Returns the squared length: (0.3, 0.4) gives 0.25, not 0.5.
    /// </summary>
    public float GetAxisMagnitude() {
        return input.axis.sqrMagnitude;
    }







    /// <summary>
    /// Collision events pass the other object's position, while trigger events below pass Kimo's
    /// own position.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision) {
        ICollideWithKimo icol = collision.gameObject.GetComponent<ICollideWithKimo>();
        if (icol != null) {
            icol.OnCollisionEnter(this, collision.transform.position);
        }
    }
    private void OnCollisionStay2D(Collision2D collision) {
        ICollideWithKimo icol = collision.gameObject.GetComponent<ICollideWithKimo>();
        if (icol != null) {
            icol.OnCollisionStay(this, collision.transform.position);
        }
    }
    private void OnCollisionExit2D(Collision2D collision) {
        ICollideWithKimo icol = collision.gameObject.GetComponent<ICollideWithKimo>();
        if (icol != null) {
            icol.OnCollisionExit(this);
        }
    }


    private void OnTriggerEnter2D(Collider2D collision) {
        ITriggerWithKimo icol = collision.GetComponent<ITriggerWithKimo>();
        if (icol != null) {
            icol.OnTriggerEnter(this, transform.position);
        }
    }
    private void OnTriggerStay2D(Collider2D collision) {
        ITriggerWithKimo icol = collision.GetComponent<ITriggerWithKimo>();
        if (icol != null) {
            icol.OnTriggerStay(this, transform.position);
        }
    }
    private void OnTriggerExit2D(Collider2D collision) {
        ITriggerWithKimo icol = collision.GetComponent<ITriggerWithKimo>();
        if (icol != null) {
            icol.OnTriggerExit(this);
        }
    }





    /// <summary>
    /// Bullet power is ignored, so every bullet costs one health through GettingHit.
    /// </summary>
    void IBulletHittable.HitByBullet(int power, Vector2 source) {
        GettingHit(source);
    }














    /// <summary>
    /// Gravity applies only in the air. While falling, another 0.5 is taken off each frame without
    /// deltaTime scaling. SensorsLate runs after Move, as the last step.
    /// </summary>
    private void Normal_Update() {
        if (gm.GameIsPaused()) return;
        physics.Sensors();
        Sensors();


        if (!physics.collisions.isGrounded)
        {
            physics.velocity.y -= gravity * Time.deltaTime;

            if (physics.velocity.y < 0)
            {
                physics.velocity.y -= 0.5f;
            }
        }

        PlayerInputResponse();

        physics.Move();
        visual.SetAnimation(physics, status, ability);

        physics.SensorsLate();
    }

    /// <summary>
    /// The dash direction is ±1 from the stick when it leans past 0.5, else the facing side, turned
    /// onto the surface tangent as in walking. input.dash is cleared here because
    /// PlayerInputResponse returned before its reset.
    /// </summary>
    private void Dashing_Enter() {
        dashTimer = 0;

        status.canDash = false;
        status.isDashing = true;
        status.canMove = false;
        input.dash = false;

        physics.velocity = Vector2.zero;


        float x = 0f;
        if (Mathf.Abs(input.axis.x) > 0.5f) {
            x = Mathf.Sign(input.axis.x);
        } else {
            x = status.facingRight ? 1f : -1f;
        }


        float angle = Vector2.SignedAngle(Vector2.up, physics.GetSurfaceNormal());
        Vector2 targetVel = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad),
                                        Mathf.Sin(angle * Mathf.Deg2Rad)) * x;

        physics.velocity = targetVel * dashForce;


        visual.SetAnimation(physics, status, ability);
    }

    /// <summary>
    /// No gravity applies during the dash. It ends after dashDuration or on touching a side wall,
    /// and the move below still runs on the frame the state changes.
    /// </summary>
    private void Dashing_Update() {
        physics.Sensors();
        Sensors();

        dashTimer += Time.deltaTime;
        if (dashTimer >= dashDuration || physics.collisions.isTouchLeft || physics.collisions.isTouchRight) {
            state.ChangeState(KimoState.Normal);
        }

        physics.Move();

        physics.SensorsLate();
    }

    float dashTimer = 0;
    /// <summary>
    /// Keeps 30% of horizontal and 15% of vertical speed so the dash stops carrying at full force.
    /// </summary>
    private void Dashing_Exit() {
        physics.velocity = new Vector2(physics.velocity.x * 0.3f, physics.velocity.y * 0.15f);
        status.isDashing = false;
        status.canMove = true;
    }

    /// <summary>
    /// For 0.2 s the velocity set by BackOff carries Kimo with no gravity or input, then control
    /// returns to Normal.
    /// </summary>
    IEnumerator GettingHit_Enter() {
        float timer = 0.2f;
        while (timer > 0) {

            Sensors();
            physics.Move();
            visual.SetAnimation(physics, status, ability);

            timer -= Time.deltaTime;
            yield return null;
        }

        state.ChangeState(KimoState.Normal);
    }
    /// <summary>
    /// Stops Kimo and hands off to GameOver with FromHit; nothing here returns to Normal.
    /// </summary>
    private void HitSpike_Enter() {
        physics.velocity = Vector2.zero;
        visual.SetAnimation(physics, status, ability);
        gm.GameOver(GameManager.StartType.FromHit);
    }

    /// <summary>
    /// The tween lasts 1 s, and the 1.1 s wait lets it finish before Normal brings back gravity and
    /// input.
    /// </summary>
    IEnumerator PutByWispy_Enter() {
        physics.velocity = Vector2.zero;
        transform.position = lastSavePos + Vector2.up * 5;
        transform.DOMoveY(lastSavePos.y, 1f);

        yield return new WaitForSeconds(1.1f);

        state.ChangeState(KimoState.Normal);
    }




    /// <summary>
    /// Kimo hangs still for stompInitTime; Stomping_Update then sets vertical speed to stompPower
    /// each frame until landing.
    /// </summary>
    private void Stomping_Enter() {
        stomped = false;

        status.canDash = false;
        input.dash = false;

        physics.velocity = Vector2.zero;
        physics.Move();

        stompTimer = 0;
    }

    private void Stomping_Update() {
        stompTimer += Time.deltaTime;

        // stompTimer restarts at landing, so Kimo waits 0.3 s on the ground before Normal.
        if (stomped) {
            if (stompTimer >= 0.3f) {
                state.ChangeState(KimoState.Normal);
            }
            return;
        }

        if (stompTimer >= stompInitTime) {
            physics.velocity.y = stompPower;

            physics.Sensors();
            Sensors();
            physics.Move();

            if (physics.collisions.isGrounded) {
                // On landing the shake plays, vertical speed is zeroed and one more sensor and
                // move pass settles the body.
                stompTimer = 0;
                cam.ScreenShake(0.3f, 0.02f, 0.5f);
                physics.velocity.y = 0;

                physics.Sensors();
                Sensors();
                physics.Move();

                stomped = true;
            }
        }
    }








    /// <summary>
    /// Travel time is distance over grappleSpeed, at least 0.1 s. 6 units at speed 2 gives 3 s, a
    /// progress rate of 1/3 per second.
    /// </summary>
    private void Grapple_Enter() {
        physics.velocity = Vector2.zero;
        startGrapplePos = transform.position;
        endGrapplePos = points[activeGrappleID].GetPosition();

        grappleDistance = Vector2.Distance(startGrapplePos, endGrapplePos);

        grappleTime = grappleDistance / grappleSpeed;
        grappleTime = Mathf.Max(grappleTime, 0.1f); // ANTI-DIVIDE BY 0


        grappleSpeedRate = (1f / grappleTime);
        grappleProgress = 0f;
    }
    private void Grapple_Update() {
        // The check comes before the increment, so the frame that pushes progress past 1 still
        // places Kimo with the curve read beyond 1; the switch happens the next frame.
        if (grappleProgress > 1f) {
            state.ChangeState(KimoState.PostGrapple);
        }



        grappleProgress += Time.deltaTime * (1f / grappleTime);


        // Position is set directly, so physics velocity, zeroed on enter, plays no part in the
        // pull.
        transform.position =  Vector2.Lerp(startGrapplePos, endGrapplePos, grappleCurve.Evaluate(grappleProgress));
    }

    /// <summary>
    /// Starts a 0.5 s window in which Kimo holds still and can chain another grapple.
    /// </summary>
    private void PostGrapple_Enter() {
        postGrappleTimer = 0;
    }

    /// <summary>
    /// No physics move runs here, so Kimo stays in place. A grapple press chains to the point
    /// GrappleSensor picked this frame.
    /// </summary>
    private void PostGrapple_Update() {
        GrappleSensor();

        if (input.grapplePress && points.Count > 0) {
            state.ChangeState(KimoState.Grapple);
            input.grapplePress = false;
        } else {
            postGrappleTimer += Time.deltaTime;
            if (postGrappleTimer >= 0.5f) {
                state.ChangeState(KimoState.Normal);
            }
        }
    }

    /// <summary>
    /// Like Normal_Update but with no input response or animation update, so the roll only falls
    /// until RollingResponse ends it.
    /// </summary>
    private void Rolling_Update() {
        if (gm.GameIsPaused()) return;
        physics.Sensors();
        Sensors();


        if (!physics.collisions.isGrounded)
        {
            physics.velocity.y -= gravity * Time.deltaTime;

            if (physics.velocity.y < 0)
            {
                physics.velocity.y -= 0.5f;
            }
        }

        RollingResponse();
        physics.Move();

        physics.SensorsLate();
    }

    /// <summary>
    /// The target is 1.5 units along the direction given to BackOffOnShoot.
    /// </summary>
    private void BackOff_Enter() {
        backOfftimer = 0;
        physics.velocity = Vector2.zero;
        physics.Move();

        backOffStartPos = transform.position;
        backOffTargetPos = backOffStartPos + backOffDir * 1.5f;
    }

    /// <summary>
    /// perc is the elapsed time over backOfftime, which backOffCurve maps to the fraction of the
    /// way travelled; 0.125 s gives a perc of 0.5. The state ends on the first frame perc passes 1.
    /// </summary>
    private void BackOff_Update() {
        backOfftimer += Time.deltaTime;
        float perc = backOfftimer / backOfftime;
        float distance = backOffCurve.Evaluate(perc);
        transform.position = Vector2.Lerp(backOffStartPos, backOffTargetPos, distance);

        if (perc > 1) {
            state.ChangeState(KimoState.Normal);
        }
    }



    /// <summary>
    /// Reads the bullet position and then destroys the bullet. Clearing the grounded flags and
    /// setting coyoteTime to 1 stops a ground or coyote jump from firing straight after.
    /// </summary>
    IEnumerator Teleport_Enter() {
        teleported = false;
        teleportTimer = 0;
        teleportPos = wispy.GetBulletPosition();

        wispy.DestroyCurrentBullet();

        physics.collisions.isGrounded = false;
        physics.collisions.isGroundedPrev = false;
        physics.collisions.coyoteTime = 1f;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Waits teleportDelay, moves to the position wispy reports at that moment, then waits
    /// teleportDelay again before Normal, about 0.5 s in all.
    /// </summary>
    private void Teleport_Update() {
        teleportTimer += Time.deltaTime;

        if (teleported) {
            if (teleportTimer >= teleportDelay) {
                state.ChangeState(KimoState.Normal);
            }
            return;
        }


        if (teleportTimer >= teleportDelay) {
            transform.position = wispy.GetBulletPosition();
            teleportTimer = 0;

            teleported = true;
        }
    }


    /// <summary>
    /// Spawns the death effect at the last position and destroys this object.
    /// </summary>
    void Dead_Enter() {
        spawner.Spawn("dead", transform.position);
        Destroy(gameObject);
    }
}
