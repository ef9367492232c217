/*
 * Static helpers: a delayed call through a coroutine, DOTween fades for UI images and TextMeshPro
 * text, a tolerant color comparison, renderer fades, a sprite flash driven by material properties,
 * and queries on an animator's base layer.
 */
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public static class ExtensionMethods
{
	// MonoBehaviour
	#region invoke
	public static void Invoke(this MonoBehaviour me, Action theDelegate, float time)
	{
		// The coroutine runs on me, so the call is lost if that object is disabled or destroyed
		// first; WaitForSeconds follows scaled time, so with Time.timeScale at 0 the delay never
		// ends.
		me.StartCoroutine(ExecuteAfterTime(theDelegate, time));
	}
	static IEnumerator ExecuteAfterTime(Action theDelegate, float delay)
	{
		yield return new WaitForSeconds(delay);
		theDelegate();
	}
	#endregion
	// Image
	#region Image
	// fade in from clear to the target color
	public static void FadeIn(this Image image, Color targetColor, float duration, float delay)
	{
		// Completing earlier tweens on this image first keeps them from fighting the new one;
		// SetUpdate(true) runs the fade on unscaled time, so it plays while the game is paused.
		image.DOComplete();
		image.color = Color.clear;
		image.gameObject.SetActive(true);
		image.DOColor(targetColor, duration).SetDelay(delay).SetUpdate(true);
	}
	// fade in the image from initial color to target color
	public static void FadeIn(this Image image, Color initColor, Color targetColor, float duration, float delay)
	{
		image.DOComplete();
		image.color = initColor;
		image.gameObject.SetActive(true);
		image.DOColor(targetColor, duration).SetDelay(delay).SetUpdate(true);

	}
	// fade image to clear
	public static void FadeOut(this Image image, float duration, float delay)
	{
		image.DOComplete();
		// The object is deactivated only after it has faded fully clear.
		image.DOColor(Color.clear, duration).SetDelay(delay).SetUpdate(true).OnComplete(() => SetActive(image.gameObject, false));
	}
	static void SetActive(GameObject go, bool active)
	{
		go.SetActive(active);
	}
	#endregion
	// text
	#region Text

	public static void FadeIn(this TextMeshProUGUI text, Color initColor, Color targetColor, float duration, float delay)
	{
		text.DOComplete();
		text.color = initColor;
		text.gameObject.SetActive(true);
		text.DOColor(targetColor, duration).SetUpdate(true).SetDelay(delay);
	}

	#endregion
	// Color
	#region Color
	public static bool IsEqualTo(this Color me, Color other)
	{
		// Compares each channel with Mathf.Approximately rather than ==, so tiny float differences
		// left by tweens still count as equal.
		return Mathf.Approximately(me.r, other.r) && Mathf.Approximately(me.g, other.g) && Mathf.Approximately(me.b, other.b) && Mathf.Approximately(me.a, other.a);
	}
	#endregion
	// GameObject
	#region GameObject
	public static void FadeOutRecursively(this GameObject gameObject, float targetAlpha, float duration, Ease ease)
	{
		var renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			// Covers this object and its active children; reading material gives each renderer its
			// own material instance.
			renderer.material.DOFade(targetAlpha, duration).SetEase(ease);
		}
	}
	public static void FlashSprite(this GameObject gameObject, Color flashColor, float duration)
	{
		var sr = gameObject.GetComponentsInChildren<SpriteRenderer>();
		if (sr.Length > 0)
		{
			// A MonoBehaviour on this same object hosts the coroutine; nothing happens when no
			// SpriteRenderer is found.
			gameObject.GetComponent<MonoBehaviour>().StartCoroutine(DoFlashSprite(sr, flashColor, duration));
		}
	}
	static IEnumerator DoFlashSprite(SpriteRenderer[] sr, Color flashColor, float duration)
	{
		for (int i = 0; i < sr.Length; i++)
		{
			sr[i].material.SetColor("_FlashColor", flashColor);
		}

		float val = 1;
		// Tweens val from 1 to 0 with InQuad, which changes slowly at first, so the flash holds
		// strong and then drops off; the call after the loop writes the final value.
		Tweener t = DOTween.To(() => val, x => val = x, 0, duration).SetEase(Ease.InQuad);
		while (t.IsPlaying())
		{
			SetTintValue(sr, val);
			yield return null;
		}
		SetTintValue(sr, val);
	}
	static void SetTintValue(SpriteRenderer[] sr, float value)
	{
		for (int i = 0; i < sr.Length; i++)
		{
			sr[i].material.SetFloat("_FlashAmount", value);
		}
	}
	#endregion
	// animator
	#region animation
	public static bool IsPlayingAnimation(this Animator animator, string animationName)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName(animationName);
	}
	public static bool AnimationIsNotFinished(this Animator animator)
	{
		// normalizedTime counts loops, so a looping state passes 1 after its first cycle.
		return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
	}
	#endregion
}
