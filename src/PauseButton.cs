/*
 * Marks a pause menu entry as selected: UpdateCursor moves a cursor to this entry's height and
 * bolds its label, and Deselect restores normal text.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseButton : MonoBehaviour
{
    RectTransform rectTransform;
    TextMeshProUGUI text;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        text = GetComponentInChildren<TextMeshProUGUI>();
    }
    public void UpdateCursor(RectTransform rt)
    {
        // Keeps the cursor's x and copies only this entry's anchored y.
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rectTransform.anchoredPosition.y);
        text.fontStyle = FontStyles.Bold;
    }
    public void Deselect()
    {
        text.fontStyle = FontStyles.Normal;
    }
}
