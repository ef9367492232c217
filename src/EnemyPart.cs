/*
 * Forwards every hit on this part to the IHittable component on the assigned parent object.
 */
using UnityEngine;

public class EnemyPart : Enemy
{
    public GameObject parent;
    IHittable hittable;
    protected override void Awake()
    {
        hittable = parent.GetComponent<IHittable>();
    }

    protected override void DoHit(Vector2 sourcePosition)
    {
        hittable.Hit(sourcePosition);
    }
}
