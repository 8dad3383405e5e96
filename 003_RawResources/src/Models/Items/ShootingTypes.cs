/*
 * Ways of shooting; values number from 0 in declaration order, so reordering changes them.
 */
namespace RawResources.Models.Items;

public enum ShootingTypes
{
    Knife,
    Gun_SingleShotAccurate,
    Gun_SingleShotLoose,
    Gun_ShotgunSpread,
    FireBall_SingleShotSlowAccurate,
    Rocket,
    Laser_SingleShotAccurate,
    BulletTurret,
    LightningBall_Accurate,
    MagicBall_Accurate
}
