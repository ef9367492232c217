/*
 * Tweens a full-screen Image's alpha from 0 to 1 in FadeIn or from 1 to 0 in FadeOut over
 * duration, writing it each frame, then recycles the object unless destroyOnFinished is false.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
	public Image screen;
	/// <summary>
	/// Used for all three channels: 0 gives black and 1 gives white.
	/// </summary>
	public int color;
	public void FadeIn(float duration)
	{
		StartCoroutine(DoFadeIn(duration));
	}
	IEnumerator DoFadeIn(float duration)
	{
		float alpha = 0;
		var t = DOTween.To(() => alpha, x => alpha = x, 1, duration);
		while (t.IsPlaying())
		{
			screen.color = new Color(color, color, color, alpha);
			yield return null;
		}
		// Written once more after the loop so the last tweened value is applied.
		screen.color = new Color(color, color, color, alpha);
		if (destroyOnFinished)
		{
			gameObject.Recycle();
		}
	}
	public void FadeOut(float duration)
	{
		StartCoroutine(DoFadeOut(duration));
	}
	IEnumerator DoFadeOut(float duration)
	{
		float alpha = 1;
		var t = DOTween.To(() => alpha, x => alpha = x, 0, duration);
		while (t.IsPlaying())
		{
			screen.color = new Color(color, color, color, alpha);
			yield return null;
		}
		screen.color = new Color(color, color, color, alpha);
		if (destroyOnFinished)
		{
			gameObject.Recycle();
		}
	}
	public void ShowBlank()
	{
		screen.color = new Color(color, color, color, 1);
	}
	public bool destroyOnFinished = true;
}
