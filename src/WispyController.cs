/*
 * Runs the wisp companion that hovers around Kimo. Input System callbacks registered in Awake only
 * record the latest move axis and the interact and shoot buttons into a WispyInput struct; each
 * frame the MonsterLove state machine calls the current state's Update method, which reads that
 * struct and decides movement and transitions between Idle, Controlled, Search, Interact,
 * Possessing, PickingKimo, PuttingKimo and Shooting. Update itself only feeds the animator from
 * per-frame displacement. Outside callers drive it through StartControl, PickKimo, PutKimo and
 * Possessing, and Init must run first to fill the energy that shooting spends and AddEnergy
 * reports to the HUD.
 */
using System.Linq;
using System.Collections;
using DG.Tweening;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.InputSystem;

public class WispyController : MonoBehaviour
{
    [Header("Properties")]
    public WispyProperties maxProperties;
    public WispyProperties properties;
    public float speed;
    /// <summary>
    /// Steering is clamped to this radius around Kimo; the tether line appears from 0.5 inside it,
    /// interaction breaks beyond it plus 1, possession beyond twice it.
    /// </summary>
    public float maxDistanceFromKimo;
    public float searchRadius;
    public LayerMask interactiveLayer;
    public float shootChargingTime;
    public float bulletSpeed;
    public GameObject bulletGO;

    [Header("Status")]
    public WispyState currentState;
    public WispyStatus status;

    [Header("References")]
    public Animator animator;
    public LineRenderer line;
    public GameObject visual;
    public GameObject shootVisual;
    public PlayerInputActions inputAction;
    
    [Header("Abilities")]
    public WispyAbility ability;
    
    /// <summary>
    /// Seconds for the Search and Interact glides, recomputed from distance by
    /// ResetSearchParameters.
    /// </summary>
    float lerpTime = 0.5f;
    /// <summary>
    /// Seconds of released stick before Controlled falls back to Idle.
    /// </summary>
    float cTimer = 2.5f;

    StateMachine<WispyState> state;
    WispyInput input;
    KimoController kimo;
    Transform kimoT;
    CameraSM cam;

    bool animate;
    Vector2 idleTarget;
    float idleTimeout;
    Vector3 lastPosition;
    RaycastHit2D[] hitSearch;
    Vector2 startSearchPos;
    float currentLerpTime;
    Transform target;
    /// <summary>
    /// Object currently being interacted with; StopInteract is called on it whenever it is dropped.
    /// </summary>
    IWispyInteractive curWI;
    float cElapsed;
    Vector2 cDestination;
    Vector2 cRefTarget;
    /// <summary>
    /// Set by Possessing; Possessing_Exit moves the wisp to it and clears it.
    /// </summary>
    public Transform possessedTransform;
    Vector2 lastSavePos;

    float shootTimer;
    /// <summary>
    /// Energy needed to enter Shooting, and spent when a charged shot fires.
    /// </summary>
    int shootingEnergyNeeded = 25;
    bool canShoot;
    Spawner spawner;
    Transform currentBullet;
    Vector2 currentBulletPos;
    /// <summary>
    /// False for 0.2 seconds after each shot; see IsReadyToTeleport.
    /// </summary>
    bool teleportReady;

    HUD hud;

    void Awake()
    {
        hud = ServiceLocator.Resolve<HUD>();

        spawner = GetComponent<Spawner>();

        inputAction = new PlayerInputActions();
        // The callbacks only store values for the state Update methods to poll; buttons count as
        // pressed above 0.5.
        inputAction.WispyController.Move.performed += (ctx) =>
        {
            input.axis = ctx.ReadValue<Vector2>();
        };
        inputAction.WispyController.Interact.performed += (ctx) =>
        {
            var value = ctx.ReadValue<float>();
            input.interact = value > 0.5f;
        };
        inputAction.WispyController.Shoot.performed += (ctx) =>
        {
            input.shoot = ctx.ReadValue<float>() > 0.5f;
        };

        cam = ServiceLocator.Resolve<CameraSM>();
        kimo = ServiceLocator.Resolve<KimoController>();
        kimoT = kimo.transform;

        line.useWorldSpace = true;
        line.enabled = false;

        // The machine finds the State_Enter, State_Update and State_Exit methods on this component
        // by their names.
        state = StateMachine<WispyState>.Initialize(this);
        // Mirrors each state change into the public currentState field.
        state.Changed += (st) => { currentState = st; };
    }

    void OnEnable()
    {
        inputAction.Enable();
    }

    void OnDisable()
    {
        inputAction.Disable();
    }

    public void Init(WispyProperties maxProperties, WispyAbility wispyAbility)
    {
        // Resets lastPosition so the first animator update doesn't see a jump from a stale
        // position.
        lastPosition = transform.position;
        animate = true;

        this.maxProperties = maxProperties;
        // Energy starts full.
        properties.energy = this.maxProperties.energy;

        ability = wispyAbility;
    }

    void Update()
    {
        Animate();
    }

    #region  IDLE
    void Idle_Enter()
    {
        animate = true;
        // A fresh hover offset each time Idle starts; clearing interact means only a new press
        // event can start Search again.
        idleTarget = GetRandomizePos(2.0f);
        idleTimeout = 1.5f;
        input.interact = false;
        status.readInput = true;
    }

    void Idle_Update()
    {
        // Unity's object comparison makes this true once Kimo's transform is destroyed.
        if (kimoT == false) return;

        // Eases toward Kimo plus the offset, covering a Time.deltaTime × 2 share of the remaining
        // gap each frame, and stops within 0.1.
        if (Vector2.Distance((Vector2)kimoT.position + idleTarget, transform.position) > 0.1f)
            transform.position = Vector2.Lerp(transform.position, (Vector2)kimoT.position + idleTarget, Time.deltaTime * 2f);
        // Every 1.5 seconds a new offset is picked, so the wisp drifts around Kimo.
        idleTimeout -= Time.deltaTime;
        if (idleTimeout <= 0f)
        {
            idleTarget = GetRandomizePos(2.0f);
            idleTimeout = 1.5f;
        }

        SetLine();

        if (input.interact)
        {
            state.ChangeState(WispyState.Search);
        }
        // Either stick axis beyond 0.5 hands control to the player.
        if (Mathf.Abs(input.axis.x) > 0.5f || Mathf.Abs(input.axis.y) > 0.5f)
        {
            state.ChangeState(WispyState.Controlled);
        }
        // Shooting needs the ability, at least shootingEnergyNeeded energy and the shoot button.
        if (ability.shoot && IsEnergySuffice(shootingEnergyNeeded) && input.shoot)
        {
            state.ChangeState(WispyState.Shooting);
        }
    }
    #endregion

    #region CONTROLLED
    void Controlled_Enter()
    {
        animate = true;
        cTimer = 2.5f; // Normal Timer
        cElapsed = 0f;
        // The destination starts at the wisp's current spot so steering continues from there;
        // cRefTarget is SmoothDamp's velocity and must start at zero.
        cDestination = transform.position;
        cRefTarget = Vector2.zero;
    }

    void Controlled_Update()
    {
        float charDist = Vector2.Distance(transform.position, kimoT.position);
        cam.CheckAxis(kimo.GetAxisMagnitude(), input.axis.sqrMagnitude, charDist);
        // The stick moves a destination point, not the wisp directly.
        cDestination += input.axis * speed * Time.deltaTime;

        // Keeps the destination within maxDistanceFromKimo of Kimo: with a limit of 5, an offset
        // of (6, 8), length 10, is clamped to (3, 4).
        Vector2 endPosition = cDestination - (Vector2)kimoT.position;
        endPosition = Vector2.ClampMagnitude(endPosition, maxDistanceFromKimo);
        cDestination = kimo.transform.position + (Vector3)endPosition;

        // The wisp trails the destination with a 0.15 second smoothing time.
        transform.position = Vector2.SmoothDamp(transform.position, cDestination, ref cRefTarget, 0.15f);

        SetLine();
        // The idle timer runs only while both axes are under 0.5; after cTimer seconds the wisp
        // returns to Idle, and any deflection resets the timer.
        if (Mathf.Abs(input.axis.x) < 0.5f && Mathf.Abs(input.axis.y) < 0.5f)
        {
            cElapsed += Time.deltaTime;
            if (cElapsed >= cTimer)
            {
                state.ChangeState(WispyState.Idle);
            }
        }
        else
        {
            cElapsed = 0f;
        }
        if (input.interact)
        {
            state.ChangeState(WispyState.Search);
        }
        if (ability.shoot && IsEnergySuffice(shootingEnergyNeeded) && input.shoot)
        {
            state.ChangeState(WispyState.Shooting);
        }
    }

    void Controlled_Exit()
    {
        // Passes neutral values to the camera once steering ends.
        cam.CheckAxis(1, 0, 0);
    }
    #endregion

    #region SEARCH
    void Search_Enter()
    {
        animate = true;
        ResetSearchParameters(kimoT);
    }

    /// <summary>
    /// Glide time is a tenth of the distance to the target, so 10 units take 1 second; the start
    /// point is fixed here, and both Search and Interact lerp from it.
    /// </summary>
    void ResetSearchParameters(Transform target)
    {
        currentLerpTime = 0f;
        lerpTime = Vector2.Distance(transform.position, target.position) * 0.1f;
        startSearchPos = transform.position;
    }

    void Search_Update()
    {
        // A target found on an earlier frame moves on to Interact, keeping target set for it to
        // use.
        if (target)
            state.ChangeState(WispyState.Interact);
        else
        {
            // Short circle cast of radius searchRadius, against interactiveLayer only.
            hitSearch = Physics2D.CircleCastAll(transform.position, searchRadius, Vector2.right, 0.1f, interactiveLayer);
            if (hitSearch.Length > 0)
            {
                // The nearest hit by transform distance becomes the target, and the glide is
                // re-timed from here to it.
                target = hitSearch.OrderBy(h => Vector3.Distance(transform.position, h.transform.position)).FirstOrDefault().collider.transform;
                ResetSearchParameters(target);
            }
            else
            {
                // With nothing in range the wisp glides back to Kimo, with t capped at 1.
                target = null;
                currentLerpTime += Time.deltaTime;
                if (currentLerpTime > lerpTime)
                {
                    currentLerpTime = lerpTime;
                }
                float t = currentLerpTime / lerpTime;
                transform.position = Vector2.Lerp(startSearchPos, kimo.transform.position, t);
            }
        }

        SetLine();

        // Letting go of interact ends the search and returns to Idle.
        if (input.interact == false)
        {
            StopInteract();
        }
    }
    #endregion

    #region INTERACT
    void Interact_Enter()
    {
        animate = true;
    }

    void Interact_Update()
    {
        // Also true once the target object is destroyed; its interaction is stopped before going
        // Idle.
        if (target == false)
        {
            if (curWI != null)
            {
                curWI.StopInteract();
                curWI = null;
            }
            state.ChangeState(WispyState.Idle);
            return;
        }

        SetLine();

        currentLerpTime += Time.deltaTime;
        if (currentLerpTime > lerpTime)
        {
            currentLerpTime = lerpTime;
        }
        float t = currentLerpTime / lerpTime;
        // Glides from the point where the target was found to the target's current position.
        transform.position = Vector2.Lerp(startSearchPos, target.position, t);

        // Within 0.2 the target's IWispyInteractive, if it has one, is started once; curWI being
        // set stops a restart on later frames.
        if (Vector2.Distance(transform.position, target.position) < 0.2f)
        {
            if (curWI == null)
            {
                IWispyInteractive wi = target.GetComponent<IWispyInteractive>();
                if (wi != null)
                {
                    curWI = wi;
                    wi.StartInteract(this);
                }
            }
        }

        // The interaction breaks once the wisp is more than maxDistanceFromKimo + 1 from Kimo, or
        // when the button is released.
        if (Vector2.Distance(transform.position, kimoT.position) > maxDistanceFromKimo + 1)
        {
            StopInteract();
        }

        if (input.interact == false)
        {
            StopInteract();
        }
    }
    #endregion

    #region POSSESING
    void Possessing_Enter()
    {
        // Hidden and not animated while inside the possessed object; it moves with the parent set
        // by Possessing.
        animate = false;
        // Cleared so that only a later press event ends possession.
        input.interact = false;
        visual.SetActive(false);
        line.enabled = false;
    }

    void Possessing_Update()
    {
        float charDist = Vector2.Distance(transform.position, kimoT.position);
        // Possession ends on a new interact press or when farther than twice maxDistanceFromKimo
        // from Kimo.
        if (input.interact || charDist > maxDistanceFromKimo * 2)
        {
            StopInteract();
        }
    }

    void Possessing_Exit()
    {
        animate = true;
        // Needs possessedTransform from Possessing; the wisp reappears at that spot, detached,
        // before the reference is cleared.
        transform.position = possessedTransform.position;
        transform.SetParent(null);
        possessedTransform = null;
        visual.SetActive(true);
    }
    #endregion

    #region PICKING KIMO
    IEnumerator PickingKimo_Enter()
    {
        StopInteract();
        line.enabled = false;

        // Flies to Kimo over 1 second; the Enter coroutine lasts as long as the tween.
        transform.DOMove(kimoT.position, 1f);

        yield return new WaitForSeconds(1f);
    }
    #endregion

    #region PUTTING KIMO
    IEnumerator PuttingKimo_Enter()
    {
        // Appears 5.3 above the save point and descends to 0.3 above it over 1 second; the extra
        // 0.1 second wait lets the tween finish before Idle.
        transform.position = lastSavePos + Vector2.up * 5.3f;
        transform.DOMoveY(lastSavePos.y + 0.3f, 1f);

        yield return new WaitForSeconds(1.1f);

        state.ChangeState(WispyState.Idle);
    }
    #endregion

    #region SHOOTING
    void Shooting_Enter()
    {
        // Charging restarts from zero; the tether line and charged visual are hidden.
        shootTimer = 0;
        canShoot = false;
        line.enabled = false;
        shootVisual.SetActive(false);
    }

    void Shooting_Update()
    {
        shootTimer += Time.deltaTime;
        // Aim follows Kimo's input; a normalized vector has length zero or one, so below 0.5 means
        // no input and Kimo's direction is used.
        Vector2 dir = kimo.GetAxis().normalized;
        if (dir.sqrMagnitude < 0.5f)
        {
            dir = kimo.GetDirection();
        }
        float angle = Vector2.SignedAngle(Vector2.right, dir) * Mathf.Deg2Rad;
        // The wisp is placed twice dir's length from Kimo along the aim angle, 2 units for a unit
        // dir, closing 30% of the gap each frame.
        float distance = dir.magnitude * 2f;
        Vector2 targetPos = (Vector2)kimoT.position + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * distance;
        transform.position = Vector2.Lerp(transform.position, targetPos, 0.3f);
        // The charged visual appears once shoot has been held for shootChargingTime.
        if (!canShoot && shootTimer >= shootChargingTime)
        {
            canShoot = true;
            shootVisual.SetActive(true);
        }
        // Releasing shoot fires only if charged; an early release just returns to Idle.
        if (!input.shoot)
        {
            if (canShoot)
            {
                StartCoroutine(TeleportDelay());
                
                // The cost goes through AddEnergy so the HUD bar updates.
                AddEnergy(-shootingEnergyNeeded);
                GameObject bullet = bulletGO.Spawn(transform.position);
                currentBullet = bullet.transform;
                BulletBase b = bullet.GetComponent<BulletBase>();
                // The bullet angle is the aim angle in degrees minus 90: aiming straight up, 90,
                // gives 0.
                b.ChangeAngle((angle * Mathf.Rad2Deg) - 90);
                b.ChangeSpeed(bulletSpeed);
                b.lifeTime = 1f;
                canShoot = false;
                shootVisual.SetActive(false);

                // Kimo is pushed opposite the aim with a force of 10 times dir.
                kimo.ChangeForce(-dir * 10);
            }
            state.ChangeState(WispyState.Idle);
        }
    }
    #endregion

    /// <summary>
    /// Tells interactive objects when they enter or leave this wisp's trigger, whatever the current
    /// state.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        IWispyInteractive wi = collision.GetComponent<IWispyInteractive>();
        if (wi != null)
        {
            wi.EnterTrigger();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        IWispyInteractive wi = collision.GetComponent<IWispyInteractive>();
        if (wi != null)
        {
            wi.ExitTrigger();
        }
    }

    public void AdjustPositionToKimo()
    {
        // Places the wisp 3 units above Kimo.
        transform.position = kimo.transform.position + Vector3.up * 3f;
    }

    public void StartControl()
    {
        state.ChangeState(WispyState.Idle);
    }

    public void PickKimo()
    {
        state.ChangeState(WispyState.PickingKimo);
    }

    public void PutKimo(Vector2 lastSavePos)
    {
        this.lastSavePos = lastSavePos;
        state.ChangeState(WispyState.PuttingKimo);
    }

    public void Possessing(Transform possessedTransform)
    {
        // Parenting first makes the wisp follow the possessed object while Possessing keeps it
        // hidden.
        this.possessedTransform = possessedTransform;
        transform.SetParent(this.possessedTransform);

        state.ChangeState(WispyState.Possessing);
    }

    /// <summary>
    /// Ends any active interaction, forgets the target and returns to Idle.
    /// </summary>
    void StopInteract()
    {
        if (curWI != null)
        {
            curWI.StopInteract();
            curWI = null;
        }
        target = null;

        state.ChangeState(WispyState.Idle);
    }

    Vector2 GetRandomizePos(float range)
    {
        // The offset sits behind Kimo, 2 left when facing right and 2 right otherwise, and 2 up,
        // with ±range jitter; for range 2 facing right, x falls in -4..0 and y in 0..4.
        float kimoFacingOffsetX = kimo.status.facingRight ? -2f : 2f;
        float kimoFacingOffsetY = 2f;
        return new Vector2(Random.Range(-range, range) + kimoFacingOffsetX, Random.Range(-range, range) + kimoFacingOffsetY);
    }

    void Animate()
    {
        // Since lastPosition isn't updated here, the first frame after animation resumes shows the
        // whole move since then as velocity.
        if (animate == false)
        {
            return;
        }

        var velocity = transform.position - lastPosition;
        SetAnimation(velocity);
        lastPosition = transform.position;
    }

    void SetAnimation(Vector2 velocity)
    {
        // Velocity is per-frame displacement; the directional values are scaled by speed.
        animator.SetFloat("magnitude", velocity.magnitude);
        animator.SetFloat("vel_x", velocity.x * speed);
        animator.SetFloat("vel_y", velocity.y * speed);

    }

    void SetLine()
    {
        if (kimoT == false) return;

        // The tether shows from 0.5 inside the distance limit outward, drawn in world space from
        // wisp to Kimo, with alpha pulsing as |sin(3t)| × 0.7, between 0 and 0.7 about once a
        // second.
        if (Vector2.Distance(transform.position, kimoT.position) > (maxDistanceFromKimo - 0.5f))
        {
            line.enabled = true;
            line.SetPositions(new Vector3[] { transform.position, kimoT.position });
            float alpha = Mathf.Abs(Mathf.Sin(Time.time * 3) * 0.7f);
            Color color = new Color(1, 1, 1, alpha);
            line.startColor = color;
            line.endColor = color;
        }
        else
        {
            line.enabled = false;
        }
    }

    bool IsEnergySuffice(int energyCheck)
    {
        return properties.energy >= energyCheck;
    }

    public void AddEnergy(int energy)
    {
        properties.energy += energy;
        // With 10 energy, adding -25 clamps to 0.
        properties.energy = Mathf.Clamp(properties.energy, 0, maxProperties.energy);

        hud.UpdateEnergy(properties.energy);
    }

    IEnumerator TeleportDelay()
    {
        teleportReady = false;
        yield return new WaitForSeconds(0.2f);
        teleportReady = true;
    }

    public bool IsReadyToTeleport()
    {
        // Needs a live bullet, which Unity's check rejects once destroyed, and the 0.2 second
        // delay after firing.
        return currentBullet && teleportReady;
    }

    public Vector2 GetBulletPosition()
    {
        // Reads currentBullet directly, so callers check IsReadyToTeleport first.
        currentBulletPos = currentBullet.position;
        return currentBulletPos;
    }

    public void DestroyCurrentBullet()
    {
        StartCoroutine(DoDestroyCurrentBullet());
    }

    /// <summary>
    /// Stops the bullet, waits 0.25 seconds, then recycles it; currentBullet is checked again since
    /// it may be gone by then.
    /// </summary>
    IEnumerator DoDestroyCurrentBullet()
    {
        if (currentBullet != null)
        {
            currentBullet.GetComponent<BulletBase>().StopMovement();
        }
        yield return new WaitForSeconds(0.25f);
        if(currentBullet != null)
        {
            currentBullet.gameObject.Recycle();
        }
    }

    [System.Serializable]
    public struct WispyProperties
    {
        public int energy;
    }

    [System.Serializable]
    public struct WispyAbility
    {
        public bool shoot;
        public bool glide;
        public bool slow;
    }

    [System.Serializable]
    public struct WispyInput
    {
        public Vector2 axis;
        public bool interact;
        public bool shoot;
    }

    [System.Serializable]
    public struct WispyStatus
    {
        public bool readInput;
    }

    public enum WispyState
    {
        /// <summary>
        /// None comes first, so it is the enum's default value.
        /// </summary>
        None, Idle, Controlled, Shooting, Search, Interact, Possessing, PickingKimo, PuttingKimo
    }
}
