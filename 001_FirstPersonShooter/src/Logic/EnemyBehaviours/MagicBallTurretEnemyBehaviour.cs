/*
 * Makes a stationary enemy cast a magic ball at the player on a tick timer while active. It does
 * no visibility check of its own, so it keeps firing through the unseen-player grace period.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Logic.EnemyBehaviours;

public class MagicBallTurretEnemyBehaviour : EnemyBehaviour
{
    private int shootTicks;

    private readonly int TICKS_BETWEEN_SHOTS = 25;
    
    public MagicBallTurretEnemyBehaviour()
    {
        // 25 / 3 = 8 with an exclusive bound gives a start of 0 to 7, so the first shot needs 18
        // to 25 ticks.
        shootTicks = GetRandomTick(0, TICKS_BETWEEN_SHOTS / 3);
    }
    
    protected override void Act(Enemy enemy, MyGame game, GameState gameState)
    {
        Player? player = gameState.Player;
        if (player == null) return;
        
        Shoot(enemy, player, game, gameState);
    }

    private void Shoot(Enemy enemy, Player player, MyGame game, GameState gameState)
    {
        if (shootTicks < TICKS_BETWEEN_SHOTS) shootTicks++;
        if (shootTicks >= TICKS_BETWEEN_SHOTS)
        {
            Vector3 direction = GetDirectionToPlayer(enemy, player);
            Vector3 shootingFrom = enemy.GetShootingOrigin(direction);
            
            gameState.BulletLauncher.ShootWeapon(enemy, ShootingTypes.MagicBall_Accurate, enemy.Damage, shootingFrom, direction);
            
            Sound? sound = game.SoundManager.GetSoundByName("sounds/spell-cast.wav");
            sound?.Play();
            
            // Restarting at 0 to 7 makes each later interval 18 to 25 ticks.
            shootTicks = GetRandomTick(0, TICKS_BETWEEN_SHOTS / 3);
        }
    }
}
