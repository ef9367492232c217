/*
 * EnemyStatsData is a ScriptableObject asset, created from the Game Data menu, that wraps one
 * EnemyStats.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName="EnemyStatsData_", menuName="Game Data/Enemy Stats Data")]
public class EnemyStatsData : ScriptableObject 
{
    public EnemyStats       stats;
}

[Serializable]
public class EnemyStats
{
    public bool             canBeHit;
    public int              health;
    public int              soul;
    public GameObject       hitParticle;
    public GameObject       deadParticle;

    /// <summary>
    /// Copies each field one by one. The particle prefabs are GameObject references, so they are
    /// shared with the source rather than duplicated.
    /// </summary>
    public EnemyStats(EnemyStats newStats)
    {
        this.canBeHit       = newStats.canBeHit;
        this.health         = newStats.health;
        this.soul           = newStats.soul;
        this.hitParticle    = newStats.hitParticle;
        this.deadParticle   = newStats.deadParticle;
    }
}
