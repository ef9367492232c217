using UnityEngine;
/// <summary>
/// Slides the panel between y 450 (hidden) and 250 (shown), easing by deltaTime * 2. x is forced to
/// 0.
/// </summary>
public class UIInstruction : MonoBehaviour
{
    private float top = 450;
    private float bot = 250;
    private float targetY;

    public RectTransform ui;
    // Start is called before the first frame update
    void Start()
    {
        // Starts at the hidden position target.
        targetY = top;
    }

    // Update is called once per frame
    void Update()
    {
        ui.anchoredPosition = new Vector2(0, Mathf.Lerp(ui.anchoredPosition.y, targetY, Time.deltaTime * 2));
    }
    public void Show()
    {
        targetY = bot;
    }
    public void Hide()
    {
        targetY = top;
    }
}
