/*
 * Scrubs an animation with a 0..1 progress value, so switches and sliders implementing
 * ISliderTarget can drive it. Start plays animationName at the normalized time progress. Later
 * changes go through the animator float parameter "progress".
 */
using UnityEngine;

public class ControlledAnimation : MonoBehaviour, ISliderTarget
{
    [Range(0f, 1f)] public float progress;
    public string animationName;

    public const string PROGRESS_PARAM_NAME = "progress";
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        animator.Play(animationName, 0, progress);
    }

    /// <summary>
    /// Not a Unity message; it runs only when SetProgress calls it.
    /// </summary>
    void OnUpdate()
    {
        animator.SetFloat(PROGRESS_PARAM_NAME, progress);
    }

    public void SetProgress(float progress)
    {
        // Stored without clamping, so values outside 0..1 reach the animator unchanged.
        this.progress = progress;
        OnUpdate();
    }

    public void OnSliderUpdate(float progress)
    {
        SetProgress(progress);
    }
}
