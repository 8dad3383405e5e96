/*
 * Drives an enemy that wanders around the player and fires single accurate laser shots. Each Act
 * call first refreshes the keep-alive counter, then moves, then tries to shoot, so aim is taken
 * from the position just reached. Two tick counters run on their own: one picks a new movement
 * mode every 40 ticks, the other gates shots at 90 ticks and waits for line of sight. The modes
 * head toward the player, away from it, sideways to it, or in a random flat direction.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Logic.EnemyBehaviours
{
    public class RoamingLaserEnemyBehaviour : EnemyBehaviour
    {
        #region fields

        /// <summary>
        /// Mode and heading start as Stop and a zero vector, so the force applied stays zero until
        /// the first direction change.
        /// </summary>
        private MovementStates movementState;
        private int movementChangeTicks;
        private Vector3 moveDirection;
        private int shootTicks;

        private readonly int TICKS_BETWEEN_MOVEMENT_CHANGES = 40;
        private readonly int TICKS_BETWEEN_SHOTS = 90;
        private readonly int PLAYER_RANGE = 2048;
        private readonly int MIN_RANGE_FROM_PLAYER = 160;

        #endregion

        #region ctor

        public RoamingLaserEnemyBehaviour()
        {
            this.movementState = MovementStates.Stop;
            this.moveDirection = new Vector3();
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
            // Zeroes the base-class unseenPlayerTicks only while the behaviour is Active and
            // IsPlayerInArea reports the player within PLAYER_RANGE (2048).
            if (this.state == EnemyBehaviour.States.Active && this.IsPlayerInArea(enemy, player, this.PLAYER_RANGE))
                this.unseenPlayerTicks = 0;
        }

        private void Move(Enemy enemy, Player player, GameState gameState)
        {
            var speed = 3;

            // The counter climbs to 40 and is then reset to a GetRandomTick draw bounded by 0 and
            // 13 (40 / 3 in integer division). After a draw of 10, the next change comes 30 ticks
            // later.
            if (this.movementChangeTicks < this.TICKS_BETWEEN_MOVEMENT_CHANGES)
                this.movementChangeTicks++;
            if (this.movementChangeTicks >= this.TICKS_BETWEEN_MOVEMENT_CHANGES)
            {
                this.ChangeDirection(enemy, player);
                this.movementChangeTicks = GetRandomTick(0, this.TICKS_BETWEEN_MOVEMENT_CHANGES / 3);
            }

            // Only TowardPlayer halts inside MIN_RANGE_FROM_PLAYER (160); on such a tick neither
            // Force nor Position is written. Every other mode keeps moving at that distance.
            var proceed = true;
            if (this.movementState == MovementStates.TowardPlayer && this.IsPlayerInArea(enemy, player, this.MIN_RANGE_FROM_PLAYER))
                proceed = false;


            if (proceed)
            {
                // The heading is scaled by 3 to make the force, and the physics result is written
                // straight back to Position.
                var force = this.moveDirection * speed;
                enemy.Force = force;
                var positionUncorrected = gameState.Physics.GetNewPosition(enemy, true);
                enemy.Position = positionUncorrected;
            }
        }

        private void ChangeDirection(Enemy enemy, Player player)
        {
            // Changes directions

            var rand = new Random();
            // Next(0, 5) yields 0 to 4, one value for each branch from TowardPlayer to Random.
            var randomValue = rand.Next(0, 5);

            var nextMovementState = this.movementState;
            if (randomValue == 0)
                nextMovementState = MovementStates.TowardPlayer;
            else if (randomValue == 1)
                nextMovementState = MovementStates.StrafeLeft;
            else if (randomValue == 2)
                nextMovementState = MovementStates.StrafeRight;
            else if (randomValue == 3)
                nextMovementState = MovementStates.BackFromPlayer;
            else if (randomValue == 4)
                nextMovementState = MovementStates.Random;
            else
                nextMovementState = MovementStates.Stop;

            Vector3 nextMoveDirection = new Vector3(0);
            if (nextMovementState == MovementStates.TowardPlayer)
                nextMoveDirection = this.GetDirectionToPlayer(enemy, player);
            else if (nextMovementState == MovementStates.BackFromPlayer)
                nextMoveDirection = this.GetDirectionToPlayer(enemy, player) * -1;
            else if (nextMovementState == MovementStates.StrafeLeft)
            {
                // A roll of 90 degrees, which System.Numerics applies about the Z axis, turns the
                // direction to the player sideways; StrafeRight uses -90.
                var anglesInRadian = 90 * (float)Math.PI / 180;
                var directionToPlayer = this.GetDirectionToPlayer(enemy, player);
                var strafeMatrix = Quaternion.CreateFromYawPitchRoll(0, 0, anglesInRadian);
                nextMoveDirection = Vector3.Transform(directionToPlayer, strafeMatrix);
            }
            else if (nextMovementState == MovementStates.StrafeRight)
            {
                var anglesInRadian = -90 * (float)Math.PI / 180;
                var directionToPlayer = this.GetDirectionToPlayer(enemy, player);
                var strafeMatrix = Quaternion.CreateFromYawPitchRoll(0, 0, anglesInRadian);
                nextMoveDirection = Vector3.Transform(directionToPlayer, strafeMatrix);
            }
            else if (nextMovementState == MovementStates.Random)
            {
                // NextSingle returns values in [0, 1), stretched to [-1, 1) for any heading.
                var x = rand.NextSingle() * 2 - 1;
                var y = rand.NextSingle() * 2 - 1;
                // Z stays 0, so the random heading lies in the XY plane and is scaled to length 1.
                nextMoveDirection = Vector3.Normalize(new Vector3(x, y, 0));
            }

            this.movementState = nextMovementState;
            this.moveDirection = nextMoveDirection;
        }

        private void Shoot(Enemy enemy, Player player, MyGame game, GameState gameState)
        {
            // The counter stops at 90. While the player cannot be seen it waits there, so a shot
            // fires on the first tick CanSeePlayer becomes true.
            if (this.shootTicks < this.TICKS_BETWEEN_SHOTS)
                this.shootTicks++;
            if (this.shootTicks >= this.TICKS_BETWEEN_SHOTS)
            {
                if (this.CanSeePlayer(enemy, gameState))
                {
                    var directionToPlayer = this.GetDirectionToPlayer(enemy, player);
                    var shootingOrigin = enemy.GetShootingOrigin(directionToPlayer);
                    gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.Laser_SingleShotAccurate, enemy.Damage, shootingOrigin, directionToPlayer);

                    var sound = game.SoundManager.GetSoundByName("sounds/laser.wav");
                    sound?.Play();

                    // Restarting from a GetRandomTick draw bounded by 0 and 30, rather than from
                    // 0, shortens the next wait: a draw of 20 leaves 70 ticks.
                    this.shootTicks = GetRandomTick(0, this.TICKS_BETWEEN_SHOTS / 3);
                }
            }
        }

        #endregion

        #region enums

        private enum MovementStates
        {
            TowardPlayer,
            StrafeLeft,
            StrafeRight,
            BackFromPlayer,
            Stop,
            Random,
        }

        #endregion
    }
}
