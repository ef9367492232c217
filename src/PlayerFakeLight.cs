/*
 * Trigger zone that recolors Kimo with its light and dark colors on entry; exit and stay do
 * nothing, so the colors persist.
 */
using UnityEngine;

public class PlayerFakeLight : MonoBehaviour, ITriggerWithKimo
{
    public Color lightColor, darkColor;

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        kimo.visual.SetFakeColor(lightColor, darkColor);
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
    }
}
