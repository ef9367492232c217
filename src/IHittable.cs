/*
 * Contract for objects hit from a position, with no power value, unlike IBulletHittable.
 */
using UnityEngine;

internal interface IHittable
{
    public void Hit(Vector2 sourcePosition);
}
