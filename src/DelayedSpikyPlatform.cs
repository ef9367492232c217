/*
 * Raises a spike some time after the player touches the platform, holds it, then lowers it.
 * Collision enter calls Spike, which ignores touches while a cycle runs. One cycle lasts
 * spikeDelay + 2 × spikeTransition + spikeDuration; for example, 0.5, 0.2 and 1 give 1.9 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DelayedSpikyPlatform : MonoBehaviour, ICollideWithKimo
{
    public Transform spike;
    public float spikeHeightTarget;
    public float spikeDelay;
    public float spikeDuration;
    public float spikeTransition;

    /// <summary>
    /// Set when the coroutine starts, and cleared only after the spike is back at local y 0.
    /// </summary>
    private bool spiked;
    private IEnumerator cor_spike;

    public void Spike()
    {
        if (spiked) return;

        if(cor_spike != null)
        {
            StopCoroutine(cor_spike);
        }
        cor_spike = DoSpike();
        StartCoroutine(cor_spike);
    }

    IEnumerator DoSpike()
    {
        spiked = true;

        yield return new WaitForSeconds(spikeDelay);

        // Moves along local y, and the lowering step returns it to 0, so the spike's resting local
        // y is 0.
        spike.DOLocalMoveY(spikeHeightTarget, spikeTransition).SetEase(Ease.OutCubic);

        // Covers the rise plus the time the spike stays up.
        yield return new WaitForSeconds(spikeTransition + spikeDuration);

        spike.DOLocalMoveY(0f, spikeTransition).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(spikeTransition);

        spiked = false;
    }

    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint)
    {
        Spike();
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo)
    {
        
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint)
    {
        
    }
}
