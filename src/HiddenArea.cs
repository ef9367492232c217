/*
 * Fades a sprite shape's material to transparent while the player is inside the trigger, and back
 * to white when the player leaves. Each call kills the running tween first, so a quick enter and
 * exit do not fight over the color.
 */
using UnityEngine;
using DG.Tweening;

public class HiddenArea : MonoBehaviour, ITriggerWithKimo
{
    public float revealDuration = 1f;
    public UnityEngine.Experimental.U2D.SpriteShapeRenderer ssr;

    private Tweener t;

    public void Reveal()
    {
        if(t != null)
        {
            t.Kill();
        }
        // Tweens the renderer's own material instance, so other renderers sharing the material are
        // unaffected.
        t = ssr.material.DOColor(Color.clear, revealDuration).SetEase(Ease.InCubic);
    }

    public void Hide()
    {
        if (t != null)
        {
            t.Kill();
        }
        t = ssr.material.DOColor(Color.white, revealDuration).SetEase(Ease.OutCubic);
    }

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        Reveal();
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
        Hide();
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
        
    }
}
