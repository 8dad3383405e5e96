/*
 * Turns an enemy key and a position into an Enemy. It looks up the definition, resolves its
 * texture, and picks a behaviour object from the definition's EnemyType. A null result means the
 * definition or its texture could not be found.
 */
using FirstPersonShooter.Logic.EnemyBehaviours;
using FirstPersonShooter.Models;
using GameEngine.Graphics;
using RawResources;
using RawResources.Models.Levels;
using System.Numerics;

namespace FirstPersonShooter.Factories
{
    public class EnemyFactory
    {
        private readonly IRawContentManager rawContentManager;
        private readonly TextureManager textureManager;

        public EnemyFactory(IRawContentManager rawContentManager, TextureManager textureManager)
        {
            this.rawContentManager = rawContentManager;
            this.textureManager = textureManager;
        }

        public Enemy? GetEnemy(int enemyKey, Vector3 position)
        {
            EnemyDefinition? enemyDefinition = rawContentManager.EnemyRepository.GetContent(enemyKey);
            if (enemyDefinition != null)
            {
                Texture? texture = textureManager.GetTextureByKey(enemyDefinition.TextureKey);
                EnemyBehaviour? enemyBehaviour = null;

                // Each listed type gets its own behaviour instance, so enemies never share
                // behaviour state.
                if (enemyDefinition.EnemyType == EnemyTypes.BulletTurret)
                {
                    enemyBehaviour = new BulletTurretEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.FireBallTurret)
                {
                    enemyBehaviour = new FireBallTurretEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.ZombieMelee)
                {
                    enemyBehaviour = new ZombieMeleeEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.RoamingSoldier)
                {
                    enemyBehaviour = new RoamingSoldierEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.ExplosiveBarrel)
                {
                    enemyBehaviour = new ExplosiveBarrelBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.FastMovingSlowAttackingMelee)
                {
                    // These three melee types reuse the zombie melee behaviour and differ only in
                    // the pair of constructor arguments passed.
                    enemyBehaviour = new ZombieMeleeEnemyBehaviour(90, 6);
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.SlowMovingFastAttackingMelee)
                {
                    enemyBehaviour = new ZombieMeleeEnemyBehaviour(45, 3);
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.FastMovingFastAttackingMelee)
                {
                    enemyBehaviour = new ZombieMeleeEnemyBehaviour(45, 6);
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.SeekerLaser)
                {
                    enemyBehaviour = new SeekerLaserEnemyBehaviour(45, 3);
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.SeekerRangedFireBall)
                {
                    enemyBehaviour = new SeekerRangedFireBallEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.RoamingLaser)
                {
                    enemyBehaviour = new RoamingLaserEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.SeekerMidRangedLightningBall)
                {
                    enemyBehaviour = new SeekerMidRangedLightningBallEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.MagicBallTurret)
                {
                    enemyBehaviour = new MagicBallTurretEnemyBehaviour();
                }
                else if (enemyDefinition.EnemyType == EnemyTypes.BigBoss)
                {
                    enemyBehaviour = new BigBossEnemyBehaviour();
                }
                else
                {
                    // Any type not matched above, including types added later, falls back to the
                    // passive behaviour instead of failing.
                    enemyBehaviour = new PassiveEnemyBehaviour();
                }

                // Every branch assigns a behaviour, so the texture lookup decides whether an Enemy
                // is returned.
                if (texture != null && enemyBehaviour != null)
                {
                    return new Enemy(
                        enemyDefinition,
                        texture,
                        position,
                        enemyBehaviour);
                }
            }
            return null;
        }
    }
}
