/*
 * Turns a wispy interaction into possession. StartInteract runs a per-frame coroutine that reports
 * timer progress to the enemy. Once the timer passes maxTimer on an unpossessed enemy, it
 * possesses that enemy and tells the wispy. StopInteract halts the coroutine, clears the timer and
 * releases any possession.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveEnemy : MonoBehaviour, IWispyInteractive
{
    public Enemy enemy;
    public float timer;
    float maxTimer = 1;
    IEnumerator interactCor;
    WispyController wispy;


    void OnInteracting()
    {
        timer += Time.deltaTime; 
        // With maxTimer at 1 this ratio equals the seconds held; after possession the coroutine
        // keeps running and the ratio climbs again from zero.
        float timerProgress = timer/maxTimer;
        enemy.OnInteracting(timerProgress);
        if(!enemy.status.possessed)
        {
            if(timer > maxTimer)
            {
                timer = 0;
                enemy.Possess(true);
                wispy.Possessing(transform);
            }           
        }
    }

    void IWispyInteractive.StartInteract(WispyController wispy)
    {
        enemy.OnStartInteract();
        this.wispy = wispy;
        timer = 0;
        // Stops any earlier coroutine first so repeated starts never run two timers at once.
        if(interactCor != null)
        {
            StopCoroutine(interactCor);
        }
        interactCor = Interacting();
        StartCoroutine(interactCor);
    }

    void IWispyInteractive.StopInteract()
    {
        enemy.OnStopInteract();
        timer = 0;
        if(interactCor != null)
        {
            StopCoroutine(interactCor);
        }
        if(enemy.status.possessed)
        {
            enemy.Possess(false);
        }
    }

    IEnumerator Interacting()
    {
        while(true)
        {
            OnInteracting();
            yield return null;
        }
    }

    void IWispyInteractive.EnterTrigger()
    {
    }

    void IWispyInteractive.ExitTrigger()
    {
    }
}
