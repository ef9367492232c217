/*
 * Runs a boss fight as a MonsterLove state machine that binds this class's Name_Enter and
 * Name_Update methods by name. After the intro, Idle cycles through shooting, stomping and spike
 * attacks. A hit that drops health to the next threshold forces Faint, which raises the current
 * phase's platforms. AttackSpear retracts them and plays the spear hit, after which the boss
 * either wakes into the next phase or dies. bossPhase indexes the per-phase shooting, rock, spike
 * and platform arrays, and defeat is stored through a ProgressSaver that SkipState later reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using MonsterLove.StateMachine;
using DG.Tweening;

public class BossDincharaN : Enemy, ISkippable
{
    /// <summary>
    /// Each value must match the prefix of its Enter or Update method below for the state machine
    /// to bind it.
    /// </summary>
    public enum State
    {
        None,
        Intro,
        Idle,
        AttackShoot,
        AttackSpike,
        AttackStomp,
        Faint,
        GetHitBySpear,
        WakeUp,
        Dead
    }

    /// <summary>
    /// Rock drop settings for one phase. posCount evenly spaced x slots are made, and rockCount
    /// rocks go into distinct slots, so rockCount must not exceed posCount.
    /// </summary>
    [System.Serializable]
    public struct RockProperties
    {
        public int posCount;
        public int rockCount;
    }

    /// <summary>
    /// currentState mirrors the machine's state for the inspector and is updated by the Changed
    /// handler set in Awake.
    /// </summary>
    [Header("State")]
    public State currentState;
    StateMachine<State> state;

    [Header("Reference")]
    public GameObject visual;
    public Animator animator;
    public Animator spiderWeb;
    public GameObject[] rockPrefabs;
    public GameObject[] spikePrefabs;

    public GameObject deadParticle;
    public GameObject[] platforms;
    public BoxCollider2D reactivePlatformCol;
    public Mover blockerRight;
    public MoverCollection bossPlatformDefeat;
    public ProgressSaver progressSaver;

    CameraSM cam;
    ShooterManager shooter;

    /// <summary>
    /// attackPattern is the next attack: 0 is shoot, 1 is stomp and 2 is spike. It advances on each
    /// Idle entry.
    /// </summary>
    [Header("Pattern")]
    public int attackPattern;
    public float idleTimer;
    /// <summary>
    /// The phase is 0-based and is raised in WakeUp_Enter. It must stay a valid index into
    /// shootingParams, rockProperties, spikeCount and platforms.
    /// </summary>
    public int bossPhase;

    /// <summary>
    /// currentTresshold is the index of the next health threshold in tresshold. Once it reaches the
    /// array length, hits no longer cause fainting.
    /// </summary>
    [Header("Boss Props")]
    public int currentTresshold;
    public int[] tresshold;
    public ShootingParam[] shootingParams;
    public RockProperties[] rockProperties;
    public int[] spikeCount;
    /// <summary>
    /// Spear hits taken. Starting from zero, the first two lead to WakeUp and the third leads to
    /// Dead.
    /// </summary>
    public int spearCounter;

	public CameraSM.CameraBound boundNear;
	public CameraSM.CameraBound boundFar;

    KimoController kimo;

    /// <summary>
    /// Filled in Awake from the children of platforms[2]. They stay hidden until the reactive
    /// platforms are started after the phase-2 faint.
    /// </summary>
    public FadeReactivePlatform[] fades;

    [Header("Debug")]
    public bool debugMode;

    /// <summary>
    /// Inspector button that resets the boss through Init, shows it and starts the intro.
    /// </summary>
    [Button]
    public void Activate()
    {
        Init();
        visual.SetActive(true);
        state.ChangeState(State.Intro);
    }

    /// <summary>
    /// Inspector button that runs the Dead override, which forces the Dead state.
    /// </summary>
    [Button]
    public void Kill()
    {
        Dead();
    }

    protected override void Awake() {
		base.Awake();

        fades = platforms[2].GetComponentsInChildren<FadeReactivePlatform>();
        // The reactive platforms' collider stays off until ActivateMushroom turns it on.
        reactivePlatformCol.enabled = false;

        cam = ServiceLocator.Resolve<CameraSM>();
        shooter = ServiceLocator.Resolve<ShooterManager>();
        kimo = ServiceLocator.Resolve<KimoController>();

        // Pools are created up front so the attacks reuse instances through Spawn and Recycle.
        // Each rock prefab gets three instances.
        for(int i = 0; i < rockPrefabs.Length; i++)
        {
            rockPrefabs[i].CreatePool(3);
        }

        for (int i = 0; i < spikePrefabs.Length; i++)
        {
            spikePrefabs[i].CreatePool();
        }

        // Binds this object's State-named methods, so every State value needs its methods spelled
        // exactly as above.
        state = StateMachine<State>.Initialize(this);
        state.Changed += (gameState) =>
        {
            currentState = gameState;
        };

        // The boss starts invisible and cannot be hit until Activate runs the intro.
        ActivateCollider(false);
        visual.SetActive(false);
    }

    public override void Init()
    {
        base.Init();

        // Debug mode cuts health and every threshold to 20%, and the int cast truncates. For
        // example, 500 health becomes 100 and a threshold of 251 becomes 50.
        if (debugMode)
        {
            status.health = (int)(status.health * .2f);
            for (int i = 0; i < tresshold.Length; i++)
            {
                tresshold[i] = (int)(tresshold[i] * .2f);
            }
        }
    }

    #region State
    IEnumerator Intro_Enter()
    {
        for(int i = 0; i < fades.Length; i++)
        {
            fades[i].SetActive(false);
        }

        // Set to -1 so that the first Idle entry advances it to 0 and the fight opens with the
        // shooting attack.
        attackPattern = -1;
        animator.Play("Intro");
        cam.ScreenShake(1.5f, 0.02f, 0.5f, 0.4f);
        yield return new WaitForSeconds(0.4f);
        sound.PlaySFX("earthquake", transform.position, 2);
        spiderWeb.SetTrigger("play");
        yield return new WaitForSeconds(1.5f);
        // The collider is only enabled after the intro animation and the web trigger have played
        // out.
        ActivateCollider(true);
        sound.PlayBGM("level 1 boss", true);
        state.ChangeState(State.Idle);
    }

    void Idle_Enter()
    {
        status.vulnerable = true;
        // Cycles 0, 1, 2 and back to 0. A value of 2 wraps to 0.
        attackPattern = attackPattern + 1 >= 3 ? 0 : attackPattern + 1;
        // The float overload picks a random pause of 1.5 to 2 seconds before the next attack.
        idleTimer = Random.Range(1.5f, 2f);        
        animator.CrossFade("Idle", 0.1f);
    }

    void Idle_Update()
    {
        idleTimer -= Time.deltaTime;

        if(idleTimer <= 0)
        {
            switch (attackPattern)
            {
                case 0:
                    state.ChangeState(State.AttackShoot);
                    break;
                case 1:
                    state.ChangeState(State.AttackStomp);
                    break;
                case 2:
                    state.ChangeState(State.AttackSpike);
                    break;
            }
        }
    }

    /// <summary>
    /// Fires two volleys from the current phase's shooting parameters, first at 225 degrees and
    /// then at 135 degrees, then returns to Idle after 3.4 seconds in total.
    /// </summary>
    IEnumerator AttackShoot_Enter()
    {
        animator.CrossFade("Attack Burn", 0.1f);
        yield return new WaitForSeconds(1.4f);
        Shoot(225);
        yield return new WaitForSeconds(1f);
        Shoot(135);
        yield return new WaitForSeconds(1f);
        state.ChangeState(State.Idle);
    }

    /// <summary>
    /// Three quakes, each dropping a fresh rock set for the current phase, spaced 1.1, 1.4 and 1
    /// second apart before a final 1-second wait.
    /// </summary>
    IEnumerator AttackStomp_Enter()
    {
        animator.CrossFade("Stomp", 0.1f);
        yield return new WaitForSeconds(1.1f);
        sound.PlaySFX("earthquake", transform.position, 2);
        cam.ScreenShake(.5f, 0.02f, 0.5f, 0);
        spiderWeb.SetTrigger("play");
        SpawnRocks(rockProperties[bossPhase]);
        yield return new WaitForSeconds(1.4f);
        cam.ScreenShake(.5f, 0.02f, 0.5f, 0);
        sound.PlaySFX("earthquake", transform.position, 2);
        spiderWeb.SetTrigger("play");
        SpawnRocks(rockProperties[bossPhase]);
        yield return new WaitForSeconds(1f);
        cam.ScreenShake(.5f, 0.02f, 0.5f, 0);
        sound.PlaySFX("earthquake", transform.position, 2);
        spiderWeb.SetTrigger("play");
        SpawnRocks(rockProperties[bossPhase]);
        yield return new WaitForSeconds(1f);
        state.ChangeState(State.Idle);
    }

    IEnumerator AttackSpike_Enter()
    {
        yield return new WaitForSeconds(1);
        animator.CrossFade("Attack Left", 0.1f);
        yield return new WaitForSeconds(1.2f);
        // Started as its own coroutine so this sequence keeps its own timing while the spikes rise
        // and fall.
        StartCoroutine(AttackSpike(spikeCount[bossPhase]));
        yield return new WaitForSeconds(0.6f);
        animator.CrossFade("Idle", 0.1f);
        yield return new WaitForSeconds(1f);
        state.ChangeState(State.Idle);
    }

    IEnumerator Faint_Enter()
    {
        ActivateCollider(false);
        status.vulnerable = false;
        // Reset to 0 so that after waking, the first Idle entry advances it to 1 and the next
        // phase opens with the stomp.
        attackPattern = 0;
        animator.CrossFade("Dead", 0.1f);
        yield return new WaitForSeconds(1.5f);
        animator.CrossFade("Dead Idle", 0.1f);
        // The camera widens to the far bound so the raised platforms are in view, and it narrows
        // again in WakeUp_Enter.
        cam.SetBound(boundFar, 0.5f);
        SpawnPlatform();
    }

    IEnumerator GetHitBySpear_Enter()
    {
        print("hit by spear");
        yield return new WaitForSeconds(0.7f);
        animator.Play("Dead Hit");
        yield return new WaitForSeconds(1.5f);
        // Starting from spearCounter 0, the first spear leads to phase 1, the second to phase 2,
        // and the third ends the fight.
        if(spearCounter < 3) state.ChangeState(State.WakeUp, StateTransition.Overwrite);
        else state.ChangeState(State.Dead, StateTransition.Overwrite);
    }

    IEnumerator WakeUp_Enter()
    {
        // Incremented first so every attack after waking reads the next phase's entries.
        bossPhase++;
        animator.CrossFade("Wake Up", 0.1f);
        cam.SetBound(boundNear, 0.5f);
        yield return new WaitForSeconds(2.8f);
        ActivateCollider(true);
        status.vulnerable = true;
        state.ChangeState(State.Idle);
    }

    IEnumerator Dead_Enter()
    {
        // Marks the boss dead, then saves a true flag that SkipState checks to destroy the boss.
        status.dead = true;
        progressSaver.ChangeBoolData(true);

        ActivateCollider(false);
        animator.CrossFade("Dead", 0.1f);
        yield return new WaitForSeconds(1.5f);
        animator.CrossFade("Dead Idle", 0.1f);
        yield return new WaitForSeconds(1f);
        Tint(Color.black, 3);
        deadParticle.SetActive(true);
        yield return new WaitForSeconds(3);
        blockerRight.MoveBack();
        bossPlatformDefeat.Move();
        sound.StopBGM(3);

        ServiceLocator.Resolve<GameManager>().AddKimoAbility(1);
    }
    #endregion

    void Shoot(float angle)
    {
        // The base angle is written into the current phase's parameters before each shot, so one
        // entry is reused with a new angle for each volley.
        shootingParams[bossPhase].baseAngle = angle;
        shooter.Shoot(shootingParams[bossPhase]);
    }
    /// <summary>
    /// Places rocks at y 135 with jitter, at distinct x slots evenly spread from -170 to -120. With
    /// posCount 5 the spacing is 50/4 = 12.5, giving slots at -170, -157.5, -145, -132.5 and -120.
    /// posKey holds the unused slot indices, and each rock removes the slot it picks, so no two
    /// rocks share a slot.
    /// </summary>
    void SpawnRocks(RockProperties rockProperties)
    {
        float top = 135;
        float posX1 = -170, posX2 = -120;
        float distance = (posX2 - posX1) / (rockProperties.posCount - 1);

        List<int> posKey = new List<int>();
        for (int i = 0; i < rockProperties.posCount; i++)
        {
            posKey.Add(i);
        }

        List<float> posVal = new List<float>();
        for (int i = 0; i < rockProperties.posCount; i++)
        {
            posVal.Add(posX1 + i * distance);
        }

        for (int i = 0; i < rockProperties.rockCount; i++)
        {
            int randIndex = Random.Range(0, posKey.Count);
            // The integer overload of Random.Range excludes its maximum, so the height offset is
            // -2 to 1.
            Vector2 pos = new Vector2(posVal[posKey[randIndex]], top + Random.Range(-2, 2));
            rockPrefabs[Random.Range(0, rockPrefabs.Length)].Spawn(pos, Quaternion.identity);
            posKey.RemoveAt(randIndex);
        }
    }

    /// <summary>
    /// Always uses five slots 12.5 apart across -170 to -120. posCount of them get spikes, and
    /// chosen values are removed so spikes never overlap.
    /// </summary>
    IEnumerator AttackSpike(int posCount)
    {
        float posX1 = -170, posX2 = -120;
        List<float> posVal = new List<float>();
        float distance = (posX2 - posX1) / 4;
        for (int i = 0; i < 5; i++)
        {
            posVal.Add(posX1 + i * distance);
        }

        for(int i = 0; i < posCount; i++)
        {
            int randIndex = Random.Range(0, posVal.Count);
            StartCoroutine(SpawnSpike(posVal[randIndex]));
            posVal.RemoveAt(randIndex);
        }

        // The quake fires at 0.65 seconds, just as the spikes finish rising after SpawnSpike's
        // 0.5-second wait and 0.15-second tween.
        yield return new WaitForSeconds(0.65f);
        sound.PlaySFX("earthquake", transform.position, 2);
        cam.ScreenShake(1, 0.02f, 0.5f, 0);
        spiderWeb.SetTrigger("play");
    }

    /// <summary>
    /// Shows a crumble effect at y 108. After 0.5 seconds a pooled spike rises from y 100 to 107 in
    /// 0.15 seconds, holds for 1 second and sinks back. It is recycled 0.5 seconds later, about
    /// 2.15 seconds in total.
    /// </summary>
    IEnumerator SpawnSpike(float posX)
    {
        float bot = 100, top = 107;
        spawner.Spawn("crumble", new Vector2(posX, 108));
        yield return new WaitForSeconds(0.5f);
        GameObject go = spikePrefabs[Random.Range(0, spikePrefabs.Length)].Spawn(new Vector2(posX, bot));
        go.transform.DOMoveY(top, 0.15f).SetEase(Ease.InQuad);
        yield return new WaitForSeconds(1);
        go.transform.DOMoveY(bot, 0.15f);
        yield return new WaitForSeconds(0.5f);
        go.Recycle();
    }

    /// <summary>
    /// Moves every Mover under the current phase's platform group. In phase 2 it also starts the
    /// reactive platforms after a 2-second delay.
    /// </summary>
    [ContextMenu("Spawn Platform")]
    void SpawnPlatform()
    {
        Mover[] movers = platforms[bossPhase].GetComponentsInChildren<Mover>();
        foreach(Mover m in movers)
        {
            m.Move();
        }

        if(bossPhase == 2)
        {
            StartCoroutine(ActivateMushroom(fades, 2f));
        }
    }

    /// <summary>
    /// After the delay, initialises each fade platform and then enables the shared collider.
    /// </summary>
    IEnumerator ActivateMushroom(FadeReactivePlatform[] fades, float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < fades.Length; i++)
        {
            fades[i].Init();
        }

        reactivePlatformCol.enabled = true;
    }

    /// <summary>
    /// Colliders are disabled before the movers retract, so the platforms stop holding anything at
    /// once.
    /// </summary>
    void HidePlatform()
    {
        var colliders = platforms[bossPhase].GetComponentsInChildren<Collider2D>();
        foreach (Collider2D c in colliders)
        {
            c.enabled = false;
        }
        Mover[] movers = platforms[bossPhase].GetComponentsInChildren<Mover>();
        foreach (Mover m in movers)
        {
            m.MoveBack();
        }
    }

    /// <summary>
    /// Adds 3 health to the KimoController, retracts the current platforms and counts the spear. An
    /// Overwrite change then forces the hit state.
    /// </summary>
    public void AttackSpear()
    {
        kimo.AddHealth(3);
        HidePlatform();
        spearCounter++;
        state.ChangeState(State.GetHitBySpear, StateTransition.Overwrite);
    }

    /// <summary>
    /// Returns early after the base handling once every threshold is used, which also skips the hit
    /// sound and effect. Otherwise, a hit leaving health at or under the current threshold advances
    /// the index and forces Faint. With thresholds [300,150], health falling to 290 faints at the
    /// first, and the next faint needs 150 or less.
    /// </summary>
    protected override void DoHit(Vector2 sourcePosition)
    {
        base.DoHit(sourcePosition);

        if(currentTresshold >= tresshold.Length)
        {
            return;
        }

        sound.PlaySFX("enemy_hit", sourcePosition, 2);
        spawner.Spawn("hit", sourcePosition);

        if(status.health <= tresshold[currentTresshold])
        {
            currentTresshold++;
            state.ChangeState(State.Faint, StateTransition.Overwrite);
        }
    }

    protected override void Dead()
    {
        base.Dead();
        state.ChangeState(State.Dead, StateTransition.Overwrite);
    }

    /// <summary>
    /// Removes the boss when the saved flag shows it was already defeated.
    /// </summary>
    void ISkippable.SkipState(ProgressSaver.ProgressData data)
    {
        if(data.boolValue)
        {
            Destroy(gameObject);
        }
    }
}
