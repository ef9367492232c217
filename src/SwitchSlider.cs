/*
 * Slider switch driven by Wispy's horizontal move input. While interacting, lerp changes by input
 * times progressSpeed per second, is clamped to 0..1, shown on a fill image and a knob rotation,
 * and sent to the ISliderTarget children of target. OnInteracting replaces the base hook without
 * calling it, so timer never advances and the switch never unlocks through the hold timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchSlider : Switch
{
    [Header("Animations")]
    public Animator switchAnimator;
    public string idleAnimName;
    public string activeAnimName;

    public Image bar;
    public Transform barKnob;
    public float progressSpeed = 5f;
    public GameObject target;
    /// <summary>
    /// Hides the base field and is filled from target's children instead of progressTargets.
    /// </summary>
    private ISliderTarget[] sliders;

    /// <summary>
    /// Public and kept between interactions, so the slider resumes where it was left.
    /// </summary>
    public float lerp;
    float inputX;

    public override void Init()
    {
        base.Init();
        GameManager gm = ServiceLocator.Resolve<GameManager>();
        // inputX keeps the last performed value, and every Init call subscribes another handler.
        gm.inputActions.WispyController.Move.performed += ctx => 
        {
            inputX = ctx.ReadValue<Vector2>().x;
        };

        sliders = target.GetComponentsInChildren<ISliderTarget>();
        switchAnimator.Play(idleAnimName);
        
    }

    protected override void OnStartInteract(WispyController wispy)
    {
        base.OnStartInteract(wispy);
        switchAnimator.Play(activeAnimName);
    }

    protected override void OnInteracting()
    {
        // inputX 1, progressSpeed 5 and a 0.02 s frame add 0.1, so the full range takes 0.2 s.
        lerp += inputX * progressSpeed * Time.deltaTime;
        lerp = Mathf.Clamp(lerp, 0f, 1); 
        bar.fillAmount = lerp;
        // The knob turns from 0° at lerp 0 to -180° at lerp 1.
        barKnob.eulerAngles = new Vector3(0,0,lerp * -180);
        for (int a = 0; a < sliders.Length; a++)
        {
            sliders[a].OnSliderUpdate(lerp);
        }
    }

    protected override void OnStopInteract()
    {
        base.OnStopInteract();
        switchAnimator.Play(idleAnimName);
    }
}
