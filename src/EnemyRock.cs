/*
 * Recycles itself once its y position drops below bottomEdge. Touching any trigger that carries
 * IBulletHittable deals 1 damage from the rock's position and also recycles the rock.
 */
using UnityEngine;

public class EnemyRock : MonoBehaviour
{
    public float bottomEdge;

    private void Update()
    {
        if (transform.position.y < bottomEdge)
        {
            gameObject.Recycle();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        IBulletHittable hittable = other.GetComponent<IBulletHittable>();
        if (hittable != null)
        {
            hittable.HitByBullet(1, transform.position);
            gameObject.Recycle();
        }
    }
}
