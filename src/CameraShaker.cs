/*
 * Fires a camera shake with fixed duration, rate and magnitude through the CameraSM resolved in
 * Awake, either from an inspector button or from another caller.
 */
using UnityEngine;
using NaughtyAttributes;

public class CameraShaker : MonoBehaviour
{
    public float duration = 1.0f;
    public float rate = 0.02f;
    public float magnitude = 1.0f;
    
    CameraSM cam;

    void Awake()
    {
        cam = ServiceLocator.Resolve<CameraSM>();
    }

    [Button]
    public void Shake()
    {
        cam.ScreenShake(duration, rate, magnitude, 0f);
    }
}
