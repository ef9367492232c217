/*
 * Contract for objects that take a bullet hit's power and source position.
 */
using UnityEngine;

public interface IBulletHittable
{
    void HitByBullet(int power, Vector2 source);
}
