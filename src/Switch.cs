/*
 * Hold-to-unlock switch for Wispy. While an interaction lasts, a coroutine adds frame time to
 * timer, pushes the 0..1 progress to every ISliderTarget on progressTargets, and unlocks once
 * timer reaches timeToUnlock. After unlocking, the interface methods ignore all calls; before
 * that, they forward to protected virtual hooks that subclasses extend. Init builds the slider
 * array and must run before interaction; Start calls it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using NaughtyAttributes;

public class Switch : MonoBehaviour, IWispyInteractive
{
    [Header("Base Properties")]
    [ReadOnly] public float timer;
    public float timeToUnlock;

    public bool resetTimerOnStopInterract;
    public GameObject[] progressTargets;
    private ISliderTarget[] sliders;

    [ReadOnly] public bool unlocked;
    public UnityEvent unlockedEvents;

    /// <summary>
    /// Timer 1.5 with timeToUnlock 3 gives 0.5; a timeToUnlock of 0 makes this a division by zero.
    /// </summary>
    public float progress => (timer / timeToUnlock);
    
    public virtual void Init()
    {
        sliders = new ISliderTarget[progressTargets.Length];
        for (int a = 0; a < sliders.Length; a++)
        {
            sliders[a] = progressTargets[a].GetComponent<ISliderTarget>();
        }
        timer = 0f;
        unlocked = false;
        // Stops any loop left from an earlier run, so re-initialising resets cleanly.
        StopTimerCoroutine();
    }

    private void Start()
    {
        Init();
    }

    #region I_WISPY_INTERACT
    void IWispyInteractive.StartInteract(WispyController wispy)
    {
        if (unlocked) return;

        OnStartInteract(wispy);
    }

    void IWispyInteractive.StopInteract()
    {
        if (unlocked) return;

        OnStopInteract();
    }

    protected virtual void OnStartInteract(WispyController wispy)
    {
        // Stops an existing loop first so two coroutines never add time in the same frame.
        StopTimerCoroutine();
        interactCor = Interacting();
        StartCoroutine(interactCor);
    }

    IEnumerator interactCor;
    IEnumerator Interacting()
    {
        // Runs until StopTimerCoroutine stops it; there is no exit condition of its own.
        for (; ; )
        {
            OnInteracting();
            yield return null;
        }
    }

    protected virtual void OnInteracting()
    {
        timer += Time.deltaTime;
        for (int a = 0; a < sliders.Length; a++)
        {
            sliders[a].OnSliderUpdate(progress);
        }

        // Timer can overshoot before this check. With timeToUnlock 2, timer goes from 1.99 to
        // 2.01, sliders receive 1.005 this frame, and OnUnlocked then pins timer to 2.
        if (timer >= timeToUnlock)
        {
            OnUnlocked();
        }
    }

    protected virtual void OnStopInteract()
    {
        // Without a reset, progress is kept and the next hold continues from it.
        if(resetTimerOnStopInterract) timer = 0f;
        StopTimerCoroutine();
    }

    protected virtual void OnUnlocked()
    {
        unlocked = true;
        timer = timeToUnlock;
        // When called from the loop, this stops the coroutine that is running it.
        StopTimerCoroutine();
        unlockedEvents.Invoke();
    }
    #endregion

    void IWispyInteractive.EnterTrigger()
    {
        if (unlocked) return;

        OnEnter();
    }

    protected virtual void OnEnter()
    {

    }

    void IWispyInteractive.ExitTrigger()
    {
        if (unlocked) return;

        OnExit();
    }


    protected virtual void OnExit()
    {

    }

    protected void StopTimerCoroutine()
    {
        if (interactCor != null)
        {
            StopCoroutine(interactCor);
        }
    }
}
