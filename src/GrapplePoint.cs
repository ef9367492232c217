/*
 * Grapple anchor that adds itself to the player's points list while the player is inside its
 * trigger. During the stay, a point closer than visitedCheck counts as visited, is greyed out and
 * removed. It is re-added only once the player is farther than distanceCheck, so the player has to
 * move away before it is offered again. Leaving the trigger removes it and shows the inactive
 * color. SetActive only changes the color and the active flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrapplePoint : MonoBehaviour, ITriggerWithKimo
{
    /// <summary>
    /// Static thresholds shared by every point, so changing one affects all of them.
    /// </summary>
    public static float visitedCheck = 0.5f;
    public static float distanceCheck = 2f;

    public Color activeColor;
    public Color inactiveColor;
    public bool active;

    float distance;
    Transform kimoT;
    SpriteRenderer sprite;

    private void Awake()
    {
        sprite = GetComponentInChildren<SpriteRenderer>();
    }

    public void SetActive(bool active)
    {
        this.active = active;
        sprite.color = active ? activeColor : inactiveColor;
    }

    public Vector2 GetPosition()
    {
        return transform.position;
    }

    void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint)
    {
        kimoT = kimo.transform;
        kimo.points.Add(this);
    }

    void ITriggerWithKimo.OnTriggerExit(KimoController kimo)
    {
        SetActive(false);
        kimo.points.Remove(this);
    }

    void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint)
    {
        // kimoT is set on enter; stay calls before any enter are ignored.
        if (kimoT)
        {
            distance = Vector2.Distance(kimoT.position, transform.position);

            // Distances of 0.3, 1.0 and 2.5 give removal, no change (between the thresholds) and
            // re-adding if absent.
            if (distance < visitedCheck)
            {
                if (kimo.points.Contains(this))
                {
                    SetActive(false);
                    kimo.points.Remove(this);
                }
            }
            else if (distance > distanceCheck)
            {
                // The Contains check keeps the point from being added to the list twice.
                if (!kimo.points.Contains(this)) kimo.points.Add(this);
            }
        }
    }
}
