/*
 * Endlessly moves a spike from startRef to its placed position and back using a looping DOTween
 * sequence. Each time it arrives, the screen shakes and an earthquake sound plays, but only if its
 * renderer is visible; the sequence is killed when the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MovingSpike : MonoBehaviour
{
    public float inDuration;
    public float outDuration;
    public float delay;
    public float delayIn;
    public float delayOut;
    public Transform startRef;
    public Renderer rendererReference;

    Vector2 startPos;
    Vector2 endPosition;
    Sequence seq;
    CameraSM cam;
    SoundManager sound;

    private void Awake()
    {
        cam = ServiceLocator.Resolve<CameraSM>();
        sound = ServiceLocator.Resolve<SoundManager>();

        // The placed position is the strike end point; the spike starts hidden at startRef.
        startPos = startRef.position;
        endPosition = transform.position;

        transform.position = startPos;
    }

    /// <summary>
    /// Waits delay once, then loops: strike with easing after delayIn, then return linearly after
    /// delayOut. SetLoops(-1) repeats without end.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(delay);      
        Tweener t = transform.DOMove(endPosition, inDuration).SetEase(Ease.InCubic).SetDelay(delayIn);
        t.onComplete += EarthQuake;
        seq = DOTween.Sequence();
        seq.Append(t);
        seq.Append(transform.DOMove(startPos, outDuration).SetEase(Ease.Linear).SetDelay(delayOut));
        seq.SetLoops(-1);
        seq.Play();
    }

    void EarthQuake()
    {
        // Skipped while off screen so distant spikes neither shake the camera nor make noise.
        if (rendererReference && rendererReference.isVisible)
        {
            cam.ScreenShake(0.4f, 0.02f, 0.5f);
            sound.PlaySFX("earthquake", transform.position, 2);
        }
    }

    private void OnDestroy()
    {
        KillTween();
    }

    public void KillTween()
    {
        seq.Kill();
    }
}
