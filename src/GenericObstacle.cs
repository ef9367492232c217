/*
 * Damages the player on every collision frame, both when contact begins and while it lasts,
 * passing the contact point to KimoController.GettingHit.
 */
using UnityEngine;

public class GenericObstacle : MonoBehaviour, ICollideWithKimo
{
    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint)
    {
        kimo.GettingHit(sourcePoint);
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo)
    {
        
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint)
    {
        kimo.GettingHit(sourcePoint);
    }
}
