/*
 * Acts as a trigger zone: when Kimo enters, it passes its camera bound and transition speed to the
 * CameraSM resolved in Awake. Staying in or leaving the zone does nothing.
 */
using UnityEngine;
using NaughtyAttributes;

public class CameraConstraint : MonoBehaviour, ITriggerWithKimo
{
    public float transitionSpeed = 0.25f;
    public CameraSM.CameraBound bound;     
    CameraSM cam;

    void Awake()
    {
        cam = ServiceLocator.Resolve<CameraSM>();
    }
    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        cam.SetBound(bound, transitionSpeed);
    }
    
    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
    }
}
