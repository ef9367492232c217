/*
 * Trigger enter, stay and exit callbacks with a KimoController; exit gets no contact point.
 */
using UnityEngine;

internal interface ITriggerWithKimo
{
    public void OnTriggerEnter(KimoController kimo, Vector2 sourcePoint);
    public void OnTriggerStay(KimoController kimo, Vector2 sourcePoint);
    public void OnTriggerExit(KimoController kimo);
}
