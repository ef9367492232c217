/*
 * Wispy toggles this platform group on and off. All child colliders are enabled or disabled
 * together, and every child animator crossfades to the matching clip. Interact flips active, then
 * ignores further toggles until the animation coroutine has waited animationLength. Optionally, a
 * touching player becomes a child of the platform while it sinks slightly, and leaving unparents
 * the player and raises the platform again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FadeReactivePlatform : MonoBehaviour, IOnWispyInteract, ICollideWithKimo
{
    [Header("Properties")]
    public bool active;
    public bool moveDownWhenTouch;

    [Header("Animations")]
    public string enableAnimName;
    public string disableAnimName;
    public float animationLength;

    private Collider2D[] colliders;
    private Animator[] animators;

    private Transform[] ontouchobjects;

    private bool isBusy;

    void Awake()
    {
        colliders = GetComponentsInChildren<Collider2D>();
        animators = GetComponentsInChildren<Animator>();
        ontouchobjects = new Transform[animators.Length];
        for (int a = 0; a < ontouchobjects.Length; a++)
        {
            ontouchobjects[a] = animators[a].transform;
        }
    }

    void Start()
    {
        // Applies the inspector's active value at Start; isBusy is not involved, so this only sets
        // colliders and plays the clip.
        Init();
    }

    public void Init()
    {
        SetActive(active);
    }

    public void SetActive(bool active)
    {
        // Colliders switch immediately; only the visuals take animationLength to catch up.
        for(int a = 0; a < colliders.Length; a++)
        {
            colliders[a].enabled = active;
        }

        StartCoroutine(PlayingAnimation(active ? enableAnimName : disableAnimName));
    }

    IEnumerator PlayingAnimation(string animationName)
    {
        for (int a = 0; a < animators.Length; a++)
        {
            // Every child animator crossfades over 0.1 s.
            animators[a].CrossFade(animationName, 0.1f);
        }

        yield return new WaitForSeconds(animationLength);

        // The only place isBusy is cleared, so toggling unlocks only after the full wait.
        isBusy = false;
    }

    void IOnWispyInteract.Interact()
    {
        if (isBusy) return;

        // Set before SetActive so a second interaction during the animation is ignored.
        isBusy = true;

        active = !active;
        SetActive(active);
    }

    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint)
    {
        if (!moveDownWhenTouch) return;

        // The player stays parented to the platform for as long as contact lasts.
        kimo.SetParent(transform);
        // Sinks 0.2 units relative to its current y; exit raises it by the same amount. A tween
        // still running is completed first, so quick touches do not shift the platform.
        transform.DOComplete();
        transform.DOMoveY(transform.position.y - 0.2f, 0.15f).SetEase(Ease.OutCubic);
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint)
    {
        
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo)
    {
        if (!moveDownWhenTouch) return;

        kimo.SetParent(null);
        transform.DOComplete();
        transform.DOMoveY(transform.position.y + 0.2f, 0.15f).SetEase(Ease.InCubic);
    }
}
