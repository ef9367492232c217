/*
 * Drives Kimo's on-screen presentation: SetAnimation copies velocity, contact flags and status
 * into Animator parameters, while the other methods fire one-off effects. Init must run before
 * Blinking or SetFakeColor, because both write to the material it caches. The blink coroutine
 * writes the alpha of that material's "_LightColor" every frame, so a fake color set mid-blink
 * loses its alpha until the blink ends.
 */
using System.Collections;
using UnityEngine;

public class KimoVisual : MonoBehaviour
{

    public Transform visual;
    public Animator animator;
    public Transform wallJumpVisual;
    public Animator wallJumpAnimator;

    public Renderer kimoRenderer;

    public Transform slashTransform;
    public Transform slashEffectTransform;

    public Animator slashEffect;
    public Animator slashAnimator;

    Material kimoMaterial;

    public void Init()
    {
        // sharedMaterial is the material asset itself, so every renderer sharing it sees the color
        // changes made here.
        kimoMaterial = kimoRenderer.sharedMaterial;
    }

    public void SetAnimation(PhysicsBase physics, KimoController.KimoMovementStatus status, KimoController.KimoAbility ability)
    {
        animator.SetFloat("velX", physics.velocity.x);
        animator.SetFloat("velY", physics.velocity.y);

        animator.SetBool("grounded", physics.collisions.isGrounded);
        animator.SetBool("wall", physics.collisions.isTouchLeft || physics.collisions.isTouchRight);
        animator.SetBool("wallLeft", physics.collisions.isTouchLeft);
        animator.SetBool("wallRight", physics.collisions.isTouchRight);

        animator.SetBool("facingRight", status.facingRight);
        animator.SetBool("dashing", status.isDashing);
        animator.SetBool("attacking", status.isAttacking);

        if (ability.wallJump)
        {
            // Sliding means airborne and touching either wall; these parameters are only updated
            // while the wall-jump ability is on.
            wallJumpAnimator.SetBool("wall slide", !physics.collisions.isGrounded && (physics.collisions.isTouchLeft || physics.collisions.isTouchRight));
            wallJumpAnimator.SetBool("wall jump", status.isWallJumping);
        }
    }

    public void WallJump(PhysicsBase.Collisions collisions)
    {
        // Mirrors the effect on x by wall side: a left wall gives +0.7, a right wall or no contact
        // gives -0.7.
        wallJumpVisual.localScale = new Vector3(collisions.isTouchLeft ? 0.7f : -0.7f, 0.7f, 0.7f);
    }

    public void PlaySlash(Vector3 rotation)
    {
        slashEffectTransform.rotation = Quaternion.Euler(rotation);
        slashEffect.SetTrigger("play");

        slashTransform.rotation = Quaternion.Euler(rotation);
        slashAnimator.SetTrigger("play");
    }

    IEnumerator blinkingIE;
    public void Blinking(float blinkingTime = 1.4f)
    {
        // Stops any running blink first so two coroutines never fight over the alpha; each call
        // restarts the full duration.
        if (blinkingIE != null) StopCoroutine(blinkingIE);

        blinkingIE = DoBlinking(blinkingTime);
        StartCoroutine(blinkingIE);
    }

    IEnumerator DoBlinking(float blinkingTime)
    {
        // Alpha changes 4.9 per second, so a fade from 1 to 0 takes about 0.2 s and the default
        // 1.4 s gives roughly three and a half blinks; alpha can step slightly past 0 or 1 for a
        // frame before turning.
        float amount = 4.9f;
        float alpha = 1f;

        Color current = kimoMaterial.GetColor("_LightColor");
        kimoMaterial.SetColor("_LightColor", current);

        bool min = true;

        while (blinkingTime > 0f)
        {
            if (min)
            {
                alpha -= amount * Time.deltaTime;

                if (alpha <= 0f)
                {
                    min = false;
                }
            }
            else
            {
                alpha += amount * Time.deltaTime;

                if (alpha >= 1f)
                {
                    min = true;
                }
            }

            current.a = alpha;
            kimoMaterial.SetColor("_LightColor", current);

            blinkingTime -= Time.deltaTime;

            yield return null;
        }

        // Restores full opacity so the sprite never ends the effect half-transparent.
        current.a = 1f;
        kimoMaterial.SetColor("_LightColor", current);
    }

    public void SetFakeColor(Color lightColor, Color darkColor)
    {
        kimoMaterial.SetColor("_LightColor", lightColor);
        kimoMaterial.SetColor("_DarkColor", darkColor);
    }
}
