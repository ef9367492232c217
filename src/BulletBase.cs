/*
 * Moves a projectile along its local up axis each frame in a coroutine started on enable, and
 * recycles it when its lifetime runs out or when it enters any trigger. Spawners set position,
 * angle, speed and damage through the Change methods after spawning. On a trigger hit, the damage
 * and the bullet's position go to any IBulletHittable on the other collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletBase : MonoBehaviour
{
    public int damage;
    public float speed;
    public float lifeTime;
    float timer;
    public virtual void OnEnable()
    {
        StartMovement();
    }
    public void StartMovement()
    {
        // Started by string name so StopMovement can stop it by the same name.
        StartCoroutine("BulletMovement");
    }
    public void StopMovement()
    {
        StopCoroutine("BulletMovement");
    }
    public void ChangeDamage(int newDamage)
    {
        damage = newDamage;
    }
    public void ChangePosition (Vector3 newPos)
    {
        transform.position = newPos;
    }
    public void ChangeSpeed (float newSpeed)
    {
        speed = newSpeed;
    }
    public void ChangeAngle (float newRotation)
    {
        transform.rotation = Quaternion.Euler(0, 0, newRotation);
    }
    public virtual IEnumerator BulletMovement()
    {
        // Reset here so a recycled bullet gets its full lifetime again.
        timer = 0;
        while(true)
        {
            transform.Translate(Vector2.up * speed * Time.deltaTime);
            // A lifeTime of zero or less means the bullet never expires on its own.
            if (lifeTime > 0)
            {
                timer += Time.deltaTime;
                if (timer >= lifeTime)
                {
                    //destroy self
                    DestroySelf();
                    break;
                }
            }
            yield return null;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        IBulletHittable bulletHittable = other.GetComponent<IBulletHittable>();
        // The bullet is recycled after any trigger contact, whether or not the other collider can
        // take a hit.
        if(bulletHittable != null)
        {
            bulletHittable.HitByBullet(damage, transform.position);
        }

        //Destroy self
        DestroySelf();
    }

    void DestroySelf()
    {
        gameObject.Recycle();
    }

}
