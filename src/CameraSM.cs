/*
 * Drives a camera that follows a target inside a rectangular bound, using a MonsterLove state
 * machine whose Following state runs Following_LateUpdate every frame. A virtual center moves only
 * when the target leaves a dead-zone box of triggerBox.size around it. The center is then clamped
 * to the current bound, and the transform is smoothed toward it. SetBound stores a target bound
 * that the live bound eases toward each frame, and its first call snaps the camera into place.
 * CheckAxis feeds the values that choose between the first and second target, and ScreenShake
 * jitters the child transform without moving this one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MonsterLove.StateMachine;
using NaughtyAttributes;

public class CameraSM : MonoBehaviour
{
    [System.Serializable]
    public struct CameraBound
    {
        public float height;
        public float distance;

        public Vector2 min;
        public Vector2 max;
    }

    public enum CameraState
    {
        None,
        Following,
        Bound,
    }

    [System.Serializable]
    public struct TriggerBox
    {
        public Vector2 size;
    }

    [Header("Properties")]
    public float maxSpeed;
    public float transitionSpeed;
    /// <summary>
    /// Point the camera eases toward; RestrictPosition always replaces its z with bound.distance.
    /// </summary>
    private Vector3 virtualCenter;
    public float smoothTime = 0.3f;
    
    private MonsterLove.StateMachine.StateMachine<CameraState> state;
    private Vector3 velocity = Vector3.zero;
    
    public CameraBound bound;
    public CameraBound targetBound;

    public LayerMask boundLayer;
    public TriggerBox triggerBox;
    /// <summary>
    /// Cached from triggerBox.size in Awake, so editing triggerBox afterwards does not change the
    /// dead zone.
    /// </summary>
    private Vector2 halfTriggerSize;

    [Header("Status")]
    public CameraState currentState;
    /// <summary>
    /// True until the first SetBound call, which snaps bound and position directly instead of
    /// easing them.
    /// </summary>
    private bool initializing = true;

    [Header("References")]
    public Transform currentTarget;
    public Transform target;
    public Transform secondTarget;
    public Transform child;

    /// <summary>
    /// SmoothDamp velocity state for the bound's distance, min and max; it has to persist between
    /// frames for the easing to be continuous.
    /// </summary>
    private float velDistance;
    private Vector2 velMin;
    private Vector2 velMax;

    //CameraCombine
    private float distanceKimoWispy;
    private float kimoAxis;
    private float wispyAxis;

    //Screen shake
    IEnumerator shakeCor;

    private void Awake()
    {
        currentTarget = target;
        targetBound = bound;
        halfTriggerSize = triggerBox.size * 0.5f;
        
        // Init state
        state = StateMachine<CameraState>.Initialize(this);
        // Mirrors every state change into the inspector-visible currentState field.
        state.Changed += (st) =>
        {
            currentState = st;
        };
    }

    [Button]
    public void TestScreenShake()
    {
        ScreenShake(0.25f);
    }

    public void CheckAxis(float kimoAxis, float wispyAxis, float distanceKimoWispy)
    {
        this.kimoAxis = kimoAxis;
        this.wispyAxis = wispyAxis;
        this.distanceKimoWispy = distanceKimoWispy;
    }

    public void ScreenShake(float shakeDuration, float shakeRate = 0.02f, float shakingMagnitude = 0.5f, float delay = 0f)
    {
        // Only one shake coroutine may write child.localPosition, so a new shake cancels the
        // running one.
        if(shakeCor != null)
        {
            StopCoroutine(shakeCor);
        }
        shakeCor = DoScreenShake(shakeDuration, shakeRate, shakingMagnitude, delay);
        StartCoroutine(shakeCor);
    }

    private IEnumerator DoScreenShake(float shakeDuration, float shakeRate, float shakingMagnitude, float delay = 0f)
    {
        float duration = shakeDuration;
        float timer = 0f;
        // With the default magnitude 0.5 and Perlin output mostly in 0..1, each offset falls
        // mostly between -0.35 and 0.15.
        float minus = -0.35f;

        yield return new WaitForSeconds(delay);

        while (duration > 0f)
        {
            timer += Time.deltaTime;

            // A new offset is picked at most once per shakeRate seconds; between picks the child
            // keeps its previous offset, and resetting timer to 0 drops any leftover time.
            if (timer > shakeRate)
            {
                // X and Y sample the noise along different axes so they get different values, and
                // scaling Time.time by 100 moves quickly through the noise.
                float offsetX = minus + shakingMagnitude * Mathf.PerlinNoise(Time.time * 100, 0);
                float offsetY = minus + shakingMagnitude * Mathf.PerlinNoise(0, Time.time * 100);

                child.localPosition = new Vector3(offsetX, offsetY, 0);
                timer = 0;
            }

            duration -= Time.deltaTime;

            yield return null;
        }

        // Restores the child once the duration runs out; a shake cancelled by a new one skips
        // this, and the new shake overwrites the offset anyway.
        child.localPosition = Vector3.zero;
    }

    public void SetBound(CameraBound newBound, float transitionSpeed)
    {
        // targetBound is only eased toward in Following_LateUpdate, where transitionSpeed is used
        // as the SmoothDamp smooth time.
        targetBound = newBound;
        this.transitionSpeed = transitionSpeed;
        
        if (initializing)
        {
            bound = newBound;
            AdjustPos();
            initializing = false;
        }

        // Collapses min and max to the camera's current position, so clamping first pins the
        // center there and the bound then grows toward targetBound instead of jumping. This also
        // runs on the first call, right after the snap.
        bound.min.x = transform.position.x;
        bound.min.y = transform.position.y;
        bound.max.x = transform.position.x;
        bound.max.y = transform.position.y;
    }

    private void AdjustPos()
    {
        // Places the camera at once, with no smoothing: target position raised by bound.height, z
        // set to bound.distance, then clamped to the bound.
        virtualCenter = new Vector3(currentTarget.position.x, currentTarget.position.y + bound.height, bound.distance);
        virtualCenter = RestrictPosition(virtualCenter);
        transform.position = virtualCenter;
    }


    public void StartFollowing()
    {
        // Snaps first so following starts from the target's position rather than from wherever the
        // camera was left.
        AdjustPos();
        state.ChangeState(CameraState.Following);
    }

    public void StopFollowing()
    {
        state.ChangeState(CameraState.None);
    }

    private void Following_LateUpdate()
    {
        // Uses the values from the last CheckAxis call, and re-evaluates them every frame. For
        // example, (0, 1, 10) selects secondTarget, while (0.5, 1, 10) or (0, 1, 5) selects
        // target.
        if (kimoAxis < 0.25f && wispyAxis > 0.25f && distanceKimoWispy > 8f)
        {
            currentTarget = secondTarget;
        }
        else
        {
            currentTarget = target;
        }

        // A missing chosen target drops the camera out of Following, and it stays out until
        // StartFollowing is called.
        if (!currentTarget)
        {
            state.ChangeState(CameraState.None);
            return;
        }

        // Only distance, min and max are eased; height is used by AdjustPos alone.
        bound.distance = Mathf.SmoothDamp(bound.distance, targetBound.distance, ref velDistance, transitionSpeed);
        bound.min = Vector2.SmoothDamp(bound.min, targetBound.min, ref velMin, transitionSpeed);
        bound.max = Vector2.SmoothDamp(bound.max, targetBound.max, ref velMax, transitionSpeed);

        // Dead zone: with center x 5 and half width 2, a target at x 10 exceeds 7, so the center
        // moves to 8 and the target sits on the box edge.
        if (currentTarget.position.x > virtualCenter.x + halfTriggerSize.x)
        {
            virtualCenter.x = currentTarget.position.x - halfTriggerSize.x;
        }
        if (currentTarget.position.x < virtualCenter.x - halfTriggerSize.x)
        {
            virtualCenter.x = currentTarget.position.x + halfTriggerSize.x;
        }
        if (currentTarget.position.y > virtualCenter.y + halfTriggerSize.y)
        {
            virtualCenter.y = currentTarget.position.y - halfTriggerSize.y;
        }
        if (currentTarget.position.y < virtualCenter.y - halfTriggerSize.y)
        {
            virtualCenter.y = currentTarget.position.y + halfTriggerSize.y;
        }

        virtualCenter = RestrictPosition(virtualCenter);

        DebugDraw.DrawRect(virtualCenter, triggerBox.size, Color.yellow);
        // Smoothed toward the clamped center, with maxSpeed capping the camera's speed.
        transform.position = Vector3.SmoothDamp(transform.position, virtualCenter, ref velocity, smoothTime, maxSpeed);
    }

    private Vector3 RestrictPosition(Vector3 position)
    {
        // Clamps x and y into the live bound and forces z to bound.distance.
        return new Vector3(
            Mathf.Clamp(position.x, bound.min.x, bound.max.x),
            Mathf.Clamp(position.y, bound.min.y, bound.max.y),
            bound.distance);
    }
}
