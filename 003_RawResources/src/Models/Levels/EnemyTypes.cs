/*
 * Enemy behaviour kinds, numbered from 0 in declaration order.
 */
namespace RawResources.Models.Levels;

public enum EnemyTypes
{
    /// <summary>
    /// Being 0, Passive is the default value of any unset EnemyTypes field.
    /// </summary>
    Passive,
    ZombieMelee,
    BulletTurret,
    FireBallTurret,
    RoamingSoldier,
    ExplosiveBarrel,
    FastMovingSlowAttackingMelee,
    SlowMovingFastAttackingMelee,
    FastMovingFastAttackingMelee,
    SeekerLaser,
    SeekerRangedFireBall,
    RoamingLaser,
    SeekerMidRangedLightningBall,
    MagicBallTurret,
    BigBoss
}
