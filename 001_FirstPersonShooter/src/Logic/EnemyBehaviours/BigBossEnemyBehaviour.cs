/*
 * Runs the boss each tick while it is active. It stays active whenever the player is near, even
 * out of sight, and it switches to a new movement pattern on a randomized timer. It moves through
 * the shared physics and fires one of three projectile types on a faster timer. Movement and
 * shooting each keep their own tick counter, which restarts at a random value after acting. The
 * heading is fixed when a pattern is chosen and is not re-aimed until the next change.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Logic.EnemyBehaviours;

public class BigBossEnemyBehaviour : EnemyBehaviour
{
    private MovementStates movementState;
    private int movementChangeTicks;
    /// <summary>
    /// Unit-length or zero heading set by ChangeDirection and multiplied by the speed again on
    /// every tick.
    /// </summary>
    private Vector3 moveDirection;
    private int shootTicks;
    
    private readonly int TICKS_BETWEEN_MOVEMENT_CHANGES = 40;
    private readonly int TICKS_BETWEEN_SHOTS = 12;
    private readonly int PLAYER_RANGE = 2048;
    private readonly int MIN_RANGE_FROM_PLAYER = 64;
    
    public BigBossEnemyBehaviour()
    {
        movementState = MovementStates.Stop;
        moveDirection = new Vector3(0);
    }
    
    protected override void Act(Enemy enemy, MyGame game, GameState gameState)
    {
        Player? player = gameState.Player;
        if (player == null) return;
        
        KeepAliveIfPlayerIsAround(enemy, player);
        Move(enemy, player, gameState);
        Shoot(enemy, player, game, gameState);
    }
    
    private void KeepAliveIfPlayerIsAround(Enemy enemy, Player player)
    {
        // Act runs only while Active, so this clears the counter before the base Update counts an
        // unseen tick. Within 2048 units the count never passes 1, so the boss stays active beyond
        // its 1024-unit sight or behind walls.
        if (state == States.Active && IsPlayerInArea(enemy, player, PLAYER_RANGE))
        {
            unseenPlayerTicks = 0;
        }
    }
    
    private void Move(Enemy enemy, Player player, GameState gameState)
    {
        int speed = 3;
        
        // The counter starts at 0, so the first change comes after 40 ticks. After that it
        // restarts at 0 to 12 (40 / 3 = 13, exclusive bound), giving 28 to 40 ticks between
        // changes.
        if (movementChangeTicks < TICKS_BETWEEN_MOVEMENT_CHANGES) movementChangeTicks++;
        if (movementChangeTicks >= TICKS_BETWEEN_MOVEMENT_CHANGES)
        {
            ChangeDirection(enemy, player);
            movementChangeTicks = GetRandomTick(0, TICKS_BETWEEN_MOVEMENT_CHANGES / 3);
        }

        bool canMove = true;
        if (movementState == MovementStates.TowardPlayer)
        {
            // Stops once within 64 units instead of pushing into the player; other patterns move
            // regardless of distance.
            if (IsPlayerInArea(enemy, player, MIN_RANGE_FROM_PLAYER)) 
                canMove = false;
        }

        if (canMove)
        {
            // The force is overwritten each tick and GetNewPosition then adds gravity; with a zero
            // heading only gravity moves the boss.
            Vector3 force = moveDirection * speed;
            enemy.Force = force;
            Vector3 newPosition = gameState.Physics.GetNewPosition(enemy, true);
            enemy.Position = newPosition;
        }
    }
    
    private void ChangeDirection(Enemy enemy, Player player)
    {
        Random random = new Random();
        int movementStatesCount = 5;
        // The upper bound is exclusive, so the draw is 0 to 4 and only the five moving patterns
        // can be picked.
        int movementStateInt = random.Next(0, movementStatesCount);
        
        MovementStates newMovementState = movementState;
        if (movementStateInt == 0) newMovementState = MovementStates.TowardPlayer;
        else if (movementStateInt == 1) newMovementState = MovementStates.StrafeLeft;
        else if (movementStateInt == 2) newMovementState = MovementStates.StrafeRight;
        else if (movementStateInt == 3) newMovementState = MovementStates.BackFromPlayer;
        else if (movementStateInt == 4) newMovementState = MovementStates.Random;
        else newMovementState = MovementStates.Stop;
        
        Vector3 newMoveDirection = new Vector3(0);
        if (newMovementState == MovementStates.TowardPlayer)
        {
            newMoveDirection = GetDirectionToPlayer(enemy, player);
        }
        else if (newMovementState == MovementStates.BackFromPlayer)
        {
            newMoveDirection = GetDirectionToPlayer(enemy, player) * -1;
        }
        else if (newMovementState == MovementStates.StrafeLeft)
        {
            float spinAngle = MathF.PI / 2;
            Vector3 direction = GetDirectionToPlayer(enemy, player);
            // Roll rotates about the Z axis, so this turns the heading a quarter turn around Z,
            // keeping its Z component and moving sideways to the player.
            Quaternion rotate = Quaternion.CreateFromYawPitchRoll(0, 0, spinAngle);
            newMoveDirection = Vector3.Transform(direction, rotate);
        }
        else if (newMovementState == MovementStates.StrafeRight)
        {
            float spinAngle = -MathF.PI / 2;
            Vector3 direction = GetDirectionToPlayer(enemy, player);
            Quaternion rotate = Quaternion.CreateFromYawPitchRoll(0, 0, spinAngle);
            newMoveDirection = Vector3.Transform(direction, rotate);
        }
        else if (newMovementState == MovementStates.Random)
        {
            float x = random.NextSingle() * 2 - 1;
            float y = random.NextSingle() * 2 - 1;
            newMoveDirection = Vector3.Normalize(new Vector3(x, y, 0));
        }

        movementState = newMovementState;
        moveDirection = newMoveDirection;
    }
    
    private void Shoot(Enemy enemy, Player player, MyGame game, GameState gameState)
    {
        if (shootTicks < TICKS_BETWEEN_SHOTS) shootTicks++;
        if (shootTicks >= TICKS_BETWEEN_SHOTS)
        {
            // Returning without resetting leaves the counter full, so the boss fires on the first
            // tick the player becomes visible.
            if (!CanSeePlayer(enemy, gameState)) return;
            
            Vector3 direction = GetDirectionToPlayer(enemy, player);
            Vector3 shootingFrom = enemy.GetShootingOrigin(direction);

            Random random = new Random();
            int randomInt = random.Next(0, 3);
            
            if (randomInt == 0)
            {
                gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.MagicBall_Accurate, enemy.Damage, shootingFrom, direction);
                
                Sound? sound = game.SoundManager.GetSoundByName("sounds/spell-cast.wav");
                sound?.Play();
            }
            else if (randomInt == 1)
            {
                gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.FireBall_SingleShotSlowAccurate, enemy.Damage, shootingFrom, direction);
                
                Sound? sound = game.SoundManager.GetSoundByName("sounds/fire.wav");
                sound?.Play();
            }
            else
            {
                gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.LightningBall_Accurate, enemy.Damage, shootingFrom, direction);
                
                Sound? sound = game.SoundManager.GetSoundByName("sounds/smite.wav");
                sound?.Play();
            }
            
            // 12 / 3 = 4, so the counter restarts at 0 to 3 and the next shot follows 9 to 12
            // ticks later.
            shootTicks = GetRandomTick(0, TICKS_BETWEEN_SHOTS / 3);
        }
    }

    private enum MovementStates
    {
        TowardPlayer,
        StrafeLeft,
        StrafeRight,
        BackFromPlayer,
        Stop,
        Random
    }
}
