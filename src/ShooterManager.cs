/*
 * Fires patterns of pooled bullets. Shoot waits the parameter's delay in a coroutine, then spawns
 * bulletCount bullets at the source, spread symmetrically around a base angle by gapAngle. The
 * base angle can aim at the KimoController found in Awake, and the gap can cover a full circle.
 * Each bullet gets position, angle, speed, damage and, when set, lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShooterManager : MonoBehaviour
{
    Transform player;

    private void Awake()
    {
        player = ServiceLocator.Resolve<KimoController>()?.transform;
    }

    public void Shoot(ShootingParam param)
    {
        StartCoroutine(DoShoot(param));
    }

    IEnumerator DoShoot(ShootingParam param)
    {
        yield return new WaitForSeconds(param.delay);
        Spawn(param);
    }

    BulletBase[] Spawn(ShootingParam param)
    {
        int bulletCount = param.bulletCount;
        BulletBase[] bullets = new BulletBase[bulletCount];
        // Skip if spawner's gameobject is currently deactivated...
        if (!param.source.gameObject.activeInHierarchy)
            return bullets;
        if (param.aimPlayer)
        {
            float shotAngle = 0;
            if (player)
            {
                Vector3 direction = player.position - param.source.position;
                float aimAngle = Mathf.Atan2(direction.y, direction.x)
                    * Mathf.Rad2Deg;
                // Bullets travel along local up, so angle 0 points up; subtracting 90 converts the
                // atan2 angle, which is 0 along +x. Example: a player straight to the right gives
                // atan2 0 and a shot angle of 270.
                shotAngle = Quaternion.AngleAxis(aimAngle - 90f, Vector3.forward).eulerAngles.z;
            }
            else
            {
                // With no player, aimed shots use 180, which is straight down for bullets moving
                // along local up.
                shotAngle = 180f;
            }
            param.baseAngle = shotAngle;
        }
        if (param.circularAngle)
        {
            param.gapAngle = 360f / bulletCount;
        }
        // Centres the spread on the base angle. Example: 3 bullets, gap 15 and base 0 start at -15
        // and fire at -15, 0 and 15.
        float angle = param.baseAngle - ((bulletCount * 0.5f) - 0.5f) * param.gapAngle;
        if (param.errorAngle > 0)
        {
            // A single random offset shifts the whole spread, not each bullet separately.
            angle += Random.Range(-param.errorAngle, param.errorAngle);
        }
        for (int i = 0; i < bulletCount; i++)
        {
            bullets[i] = param.projectile.Spawn().GetComponent<BulletBase>();
            bullets[i].ChangePosition(param.source.position);
            bullets[i].ChangeAngle(angle);
            bullets[i].ChangeSpeed(param.bulletSpeed);
            bullets[i].ChangeDamage(param.damage);
            if(param.lifeTime > 0)
                bullets[i].lifeTime = param.lifeTime;
            angle += param.gapAngle;
        }
        return bullets;
    }
}
