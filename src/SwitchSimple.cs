/*
 * Switch variant with two animators: one shows idle, hover and finished states, and the other
 * shows fill progress through a float parameter updated every frame. Unlocking replaces the base
 * behaviour: it plays the finished clips, waits finishedAnimationLength, then invokes
 * unlockedEvents and destroys the object. Restoring with a true saved bool destroys the object at
 * once without invoking the events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwitchSimple : Switch, ISkippable
{
    [Header("Animations")]
    public Animator switchAnimator;
    public string idleAnimName;
    public string hoverAnimName;
    public string finishedAnimName;
    public float finishedAnimationLength;

    public Animator progressAnimator;
    public string progressAnimName;
    public string progressFinishAnimName;

    public string progressParameter = "progress";

    public override void Init()
    {
        base.Init();
        switchAnimator.CrossFade(idleAnimName, 0.1f);
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        switchAnimator.CrossFade(hoverAnimName, 0.1f);
    }

    protected override void OnExit()
    {
        base.OnExit();

        switchAnimator.CrossFade(idleAnimName, 0.1f);
    }

    protected override void OnStartInteract(WispyController wispy)
    {
        base.OnStartInteract(wispy);

        progressAnimator.Play(progressAnimName);
        // Set immediately so the fill starts at the current progress, which is 0 or whatever a
        // previous hold kept.
        progressAnimator.SetFloat(progressParameter, progress);
    }

    protected override void OnInteracting()
    {
        base.OnInteracting();

        progressAnimator.SetFloat(progressParameter, progress);
    }

    protected override void OnStopInteract()
    {
        base.OnStopInteract();

        // Read after the base may have reset timer, so the bar shows 0 when
        // resetTimerOnStopInterract is set.
        progressAnimator.SetFloat(progressParameter, progress);

        switchAnimator.CrossFade(idleAnimName, 0.1f);

    }

    /// <summary>
    /// The base is not called, so unlockedEvents fire only in DoUnlocked after the animation.
    /// </summary>
    protected override void OnUnlocked()
    {
        // Repeats the base bookkeeping; unlocked makes the interface methods ignore further calls
        // during the finishing animation.
        unlocked = true;
        timer = timeToUnlock;
        StopTimerCoroutine();

        switchAnimator.Play(finishedAnimName);
        progressAnimator.Play(progressFinishAnimName);

        StartCoroutine(DoUnlocked());
    }

    IEnumerator DoUnlocked()
    {
        yield return new WaitForSeconds(finishedAnimationLength);

        unlockedEvents.Invoke();

        // Destroyed only after the events have been invoked.
        Destroy(this.gameObject);
    }


    public void SkipState(ProgressSaver.ProgressData data)
    {
        if (data.boolValue)
        {
            Destroy(this.gameObject);
        }
    }
}
