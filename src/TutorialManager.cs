/*
 * Shows tutorial text by tweening the panel's anchored Y to 0 and hides it by tweening to -80,
 * each over half a second; HideMessage also appears as an inspector button.
 */
using UnityEngine;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;

public class TutorialManager : MonoBehaviour {
	private const float TRANSITION_DURATION = 0.5f;
	public RectTransform messageContainer;
	public TextMeshProUGUI text;

	public void ShowMessage(string message) {
		text.SetText(message);
		messageContainer.DOAnchorPosY(0, TRANSITION_DURATION).SetEase(Ease.OutQuad);
	}

	[System.Serializable]
	public struct TutorialMessage {
		public bool accomplished;
		[TextArea] public string message;
	}

	[Button]
	public void HideMessage() {
		messageContainer.DOAnchorPosY(-80, TRANSITION_DURATION).SetEase(Ease.InQuad);
	}
}
