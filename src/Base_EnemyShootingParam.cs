/*
 * Serializable data structs with no behavior: named prefab pool entries, enemy runtime status,
 * enemy properties and bullet pattern settings, all holding values for other code to read.
 */
using UnityEngine;

/// <summary>
/// System.Serializable lets Unity save and show these struct fields when a component holds them.
/// </summary>
[System.Serializable]
public struct SpawnObject
{
    public string name;
    public GameObject prefab;
    public int initPool;
}

[System.Serializable]
public struct EnemyStatus
{
    public int health;
    public bool vulnerable;
    public bool possessed;
    public bool dead;
}

[System.Serializable]
public struct EnemyProps
{
    public int maxHealth;
    public float respawnTime;
}

[System.Serializable]
public struct ShootingParam
{
    public GameObject projectile;
    public Transform source;
    public float bulletSpeed;
    public float delay;
    public int bulletCount;
    public bool aimPlayer;
    public float baseAngle; 
    public bool circularAngle;
    public float gapAngle;
    public float errorAngle;
    public int damage;
    public float lifeTime;
}
