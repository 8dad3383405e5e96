/*
 * Drives a melee enemy that walks straight at the player and strikes with a Knife shot once close.
 * Each Act call refreshes the keep-alive counter, moves, then attacks, so the strike's range check
 * uses the position just reached. Moving and striking both hinge on MELEE_RANGE (32): the enemy
 * stops advancing inside it and can strike only inside it.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Logic.EnemyBehaviours
{
    public class ZombieMeleeEnemyBehaviour : EnemyBehaviour
    {
        #region fields

        private int shootTicks;
        private readonly int moveSpeed;
        private readonly int maxTicksBetweenShots;

        private readonly int MELEE_RANGE = 32;
        private readonly int PLAYER_RANGE = 2048;

        #endregion

        #region ctor

        /// <summary>
        /// The attack counter starts at a GetRandomTick draw bounded by 0 and a third of
        /// ticksBetweenAttacks, so the first strike can come sooner than a full interval.
        /// </summary>
        public ZombieMeleeEnemyBehaviour(int ticksBetweenAttacks, int movementSpeed)
        {
            this.moveSpeed = movementSpeed;
            this.maxTicksBetweenShots = ticksBetweenAttacks;
            this.shootTicks = GetRandomTick(0, this.maxTicksBetweenShots / 3);
        }

        public ZombieMeleeEnemyBehaviour()
        {
            this.moveSpeed = 3;
            this.maxTicksBetweenShots = 90;
            this.shootTicks = GetRandomTick(0, this.maxTicksBetweenShots / 3);
        }

        #endregion

        #region public

        /// <summary>
        /// Takes action based on what the player is doing.
        /// </summary>
        /// <param name="enemy"></param>
        /// <param name="gameState"></param>
        protected override void Act(Enemy enemy, MyGame game, GameState gameState)
        {
            var player = gameState.Player;
            if (player == null)
                return;

            this.KeepAliveIfPlayerIsAround(enemy, player);

            this.Move(enemy, player, gameState);
            this.Shoot(enemy, player, game, gameState);
        }

        #endregion

        #region private

        /// <summary>
        /// Keeps enemy alive if player is around and enemy is visible to the player.
        /// </summary>
        /// <param name="enemy"></param>
        /// <param name="player"></param>
        private void KeepAliveIfPlayerIsAround(Enemy enemy, Player player)
        {
            // Clears the base-class unseenPlayerTicks only when the behaviour is Active and the
            // player is within 2048 units by IsPlayerInArea.
            if (this.state == EnemyBehaviour.States.Active && this.IsPlayerInArea(enemy, player, this.PLAYER_RANGE))
                this.unseenPlayerTicks = 0;
        }

        private void Move(Enemy enemy, Player player, GameState gameState)
        {
            // Outside MELEE_RANGE the enemy is pushed along the direction to the player scaled by
            // moveSpeed; inside it, Force and Position are not written.
            bool meleeMoveFromPlayer = !this.IsPlayerInArea(enemy, player, this.MELEE_RANGE);

            if (meleeMoveFromPlayer)
            {
                var directionToPlayer = this.GetDirectionToPlayer(enemy, player) * this.moveSpeed;

                enemy.Force = directionToPlayer;
                var positionUncorrected = gameState.Physics.GetNewPosition(enemy, true);
                enemy.Position = positionUncorrected;
            }
        }

        private void Shoot(Enemy enemy, Player player, MyGame game, GameState gameState)
        {
            // The counter halts at the interval, so an enemy that has waited long enough strikes
            // on the first tick the player comes in range. With the default 90 ticks, a reset draw
            // of 15 leaves 75 ticks before the next strike.
            if (this.shootTicks < this.maxTicksBetweenShots)
                this.shootTicks++;
            if (this.shootTicks >= this.maxTicksBetweenShots && this.IsPlayerInArea(enemy, player, this.MELEE_RANGE))
            {
                var directionToPlayer = this.GetDirectionToPlayer(enemy, player);
                var shootingOrigin = enemy.GetShootingOrigin(directionToPlayer);
                gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.Knife, enemy.Damage, shootingOrigin, directionToPlayer);
            
                var sound = game.SoundManager.GetSoundByName("sounds/zombie.wav");
                sound?.Play();

                this.shootTicks = GetRandomTick(0, this.maxTicksBetweenShots/3);
            }
        }

        #endregion
    }
}
