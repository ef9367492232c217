/*
 * Takes the camera away from CameraSM to show a fixed destination, then returns it and resumes
 * following. Play starts one of two coroutines: Move tweens the camera there and back with
 * DOTween, and Teleport hides each jump behind a HUD fade out and fade in. Both first stop
 * following so the state machine no longer drives the transform, and both optionally freeze the
 * player for the whole sequence. Dependencies come from ServiceLocator in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CameraZoomer : MonoBehaviour
{
    public enum ZoomType
    {
        Move,
        Teleport,
    }

    public ZoomType zoomType;

    /// <summary>
    /// Camera position captured at the start of a run; the camera returns here afterwards.
    /// </summary>
    private Vector3 startPos;
    public Vector3 destPos;

    public float moveOrFadeDuration;
    public float stayDuration;

    public bool freezeKimo = true;
    private HUD hud;
    private CameraSM cam;
    private Transform camT;
    private KimoController kimo;

    private void Awake()
    {
        if(freezeKimo)
        {
            // Resolved only when freezeKimo is set at Awake.
            kimo = ServiceLocator.Resolve<KimoController>();
        }
        hud = ServiceLocator.Resolve<HUD>();
        cam = ServiceLocator.Resolve<CameraSM>();
        camT = cam.transform;
    }

    [ContextMenu("Play")]
    public void Play()
    {
        switch (zoomType)
        {
            case ZoomType.Move:
                StartCoroutine(DoPlayMove());
                break;
            case ZoomType.Teleport:
                StartCoroutine(DoPlayTeleport());
                break;
        }
    }

    private IEnumerator DoPlayTeleport()
    {
        if(freezeKimo)
        {
            kimo.Freeze(true);
        }
        // Following must stop before camT is moved, or Following_LateUpdate would keep pulling the
        // camera back.
        cam.StopFollowing();
        startPos = camT.position;

        hud.Screen_FadeOut(moveOrFadeDuration);

        // The jump happens only after the fade out has had its full duration, so it is hidden.
        yield return new WaitForSeconds(moveOrFadeDuration);

        camT.position = destPos;

        hud.Screen_FadeIn(moveOrFadeDuration);

        // Covers the fade in plus the time spent at the destination. A full teleport run takes 4 ×
        // moveOrFadeDuration + stayDuration; for example, 0.5 and 2 give 4 s.
        yield return new WaitForSeconds(moveOrFadeDuration + stayDuration);

        hud.Screen_FadeOut(moveOrFadeDuration);

        yield return new WaitForSeconds(moveOrFadeDuration);

        camT.position = startPos;

        hud.Screen_FadeIn(moveOrFadeDuration);

        yield return new WaitForSeconds(moveOrFadeDuration);

        // StartFollowing snaps the camera onto its target before following resumes.
        cam.StartFollowing();
        if (freezeKimo)
        {
            kimo.Freeze(false);
        }
    }

    private IEnumerator DoPlayMove()
    {
        if (freezeKimo)
        {
            kimo.Freeze(true);
        }
        cam.StopFollowing();
        startPos = camT.position;

        camT.DOMove(destPos, moveOrFadeDuration).SetEase(Ease.OutCubic);

        // Waits for the outbound tween plus the stay. A move run totals 2 × moveOrFadeDuration +
        // stayDuration.
        yield return new WaitForSeconds(moveOrFadeDuration + stayDuration);

        camT.DOMove(startPos, moveOrFadeDuration).SetEase(Ease.OutCubic);

        yield return new WaitForSeconds(moveOrFadeDuration);

        cam.StartFollowing();
        if (freezeKimo)
        {
            kimo.Freeze(false);
        }
    }
}
