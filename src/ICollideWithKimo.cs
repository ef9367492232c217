/*
 * Collision enter, stay and exit callbacks with a KimoController; exit gets no contact point.
 */
using UnityEngine;

internal interface ICollideWithKimo
{
    public void OnCollisionEnter(KimoController kimo, Vector2 sourcePoint);
    public void OnCollisionStay(KimoController kimo, Vector2 sourcePoint);
    public void OnCollisionExit(KimoController kimo);
}
