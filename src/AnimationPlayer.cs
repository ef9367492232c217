/*
 * Plays a named Animator state on demand, and when restored progress has its flag set, shows that
 * state already finished.
 */
using UnityEngine;
using NaughtyAttributes;

public class AnimationPlayer : MonoBehaviour, ISkippable
{
    public string animationName;
    Animator animator;
    
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void PlayAnimation()
    {
        animator.Play(animationName);
    }

    void ISkippable.SkipState(ProgressSaver.ProgressData data)
    {
        if(data.boolValue)
        {
            // Layer 0 at normalized time 1 starts the state on its last frame.
            animator.Play(animationName, 0, 1);
        }
    }
}
