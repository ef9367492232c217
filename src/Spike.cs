/*
 * Calls Kimo's spike-hit handler on collision enter and on every stay callback, so continued
 * contact keeps reporting hits; exit does nothing.
 */
using UnityEngine;

public class Spike : MonoBehaviour, ICollideWithKimo {
    void ICollideWithKimo.OnCollisionEnter(KimoController kimo, Vector2 sourcePoint) {
        kimo.GettingHitSpike();
    }

    void ICollideWithKimo.OnCollisionExit(KimoController kimo) {
    }

    void ICollideWithKimo.OnCollisionStay(KimoController kimo, Vector2 sourcePoint) {
        kimo.GettingHitSpike();
    }
}
