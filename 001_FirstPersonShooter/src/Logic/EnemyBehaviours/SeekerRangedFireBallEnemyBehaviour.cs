/*
 * Drives an enemy that closes to long range in bursts and fires slow accurate fireballs on a
 * timer. Each Act call refreshes the keep-alive counter, advances the move/pause cycle, moves only
 * during a moving phase, then shoots. No line-of-sight check guards firing, which happens whenever
 * the shot counter reaches its interval.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Logic.EnemyBehaviours
{
    public class SeekerRangedFireBallEnemyBehaviour : EnemyBehaviour
    {
        #region fields

        private int shootTicks;
        private readonly int moveSpeed;
        private readonly int maxTicksBetweenShots;

        /// <summary>
        /// moveTicks runs up to maxTicksForMoveChange; at that point isMoving flips and a fresh
        /// length is drawn.
        /// </summary>
        private bool isMoving;
        private int moveTicks;
        private int maxTicksForMoveChange;

        private readonly int MOVE_RANGE = 512;
        private readonly int PLAYER_RANGE = 2048;
        #endregion

        #region ctor

        public SeekerRangedFireBallEnemyBehaviour(int ticksBetweenAttacks, int movementSpeed)
        {
            this.moveSpeed = movementSpeed;
            this.maxTicksBetweenShots = ticksBetweenAttacks;
            // A GetRandomTick start bounded by 0 and a third of the interval pulls the first
            // fireball that many ticks earlier.
            this.shootTicks = GetRandomTick(0, this.maxTicksBetweenShots / 3);

            // A limit of 0 means the first PauseMovement call flips this straight into a pause.
            this.isMoving = true;
            this.moveTicks = 0;
            this.maxTicksForMoveChange = 0;
        }

        /// <summary>
        /// The cycle fields stay at their defaults (false, 0, 0), so the first PauseMovement call
        /// starts a moving phase. The shot counter starts from a draw bounded by 0 and 10 (30 / 3).
        /// </summary>
        public SeekerRangedFireBallEnemyBehaviour()
        {
            this.moveSpeed = 3;
            this.maxTicksBetweenShots = 30;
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

            this.PauseMovement();
            if (this.isMoving)
                this.Move(enemy, player, gameState);
            this.Shoot(enemy, player, game, gameState);
        }

        #endregion

        #region private

        /// <summary>
        /// The length is drawn before the flip: a moving phase is followed by a 4 to 19 tick pause,
        /// and a pause by a 20 to 49 tick moving phase, because Random.Next excludes its upper
        /// bound.
        /// </summary>
        private void PauseMovement()
        {
            this.moveTicks++;
            if (this.moveTicks >= this.maxTicksForMoveChange)
            {
                var rand = new Random();
                this.moveTicks = 0;
                if (this.isMoving)
                    this.maxTicksForMoveChange = rand.Next(4, 20);
                else
                    this.maxTicksForMoveChange = rand.Next(20, 50);
                this.isMoving = !this.isMoving;
            }
        }

        /// <summary>
        /// Keeps enemy alive if player is around and enemy is visible to the player.
        /// </summary>
        /// <param name="enemy"></param>
        /// <param name="player"></param>
        private void KeepAliveIfPlayerIsAround(Enemy enemy, Player player)
        {
            if (this.state == EnemyBehaviour.States.Active && this.IsPlayerInArea(enemy, player, this.PLAYER_RANGE))
                this.unseenPlayerTicks = 0;
        }

        private void Move(Enemy enemy, Player player, GameState gameState)
        {
            // The enemy advances only while the player is beyond MOVE_RANGE (512); closer in,
            // Force and Position are not written.
            bool tooCloseToPlayer = this.IsPlayerInArea(enemy, player, this.MOVE_RANGE);

            if (!tooCloseToPlayer)
            {
                var directionToPlayer = this.GetDirectionToPlayer(enemy, player) * this.moveSpeed;

                enemy.Force = directionToPlayer;
                var positionUncorrected = gameState.Physics.GetNewPosition(enemy, true);
                enemy.Position = positionUncorrected;
            }
        }

        private void Shoot(Enemy enemy, Player player, MyGame game, GameState gameState)
        {
            if (this.shootTicks < this.maxTicksBetweenShots)
                this.shootTicks++;
            if (this.shootTicks >= this.maxTicksBetweenShots)
            {
                var directionToPlayer = this.GetDirectionToPlayer(enemy, player);
                var shootingOrigin = enemy.GetShootingOrigin(directionToPlayer);
                gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.FireBall_SingleShotSlowAccurate, enemy.Damage, shootingOrigin, directionToPlayer);

                var sound = game.SoundManager.GetSoundByName("sounds/fire.wav");
                sound?.Play();

                // With the default 30-tick interval, a draw of 4 leaves 26 ticks until the next
                // fireball.
                this.shootTicks = GetRandomTick(0, this.maxTicksBetweenShots / 3);
            }
        }

        #endregion
    }
}
