/*
 * Makes an enemy that never acts and, when it dies, spawns an explosion effect scaled by its
 * damage and plays a sound instead of the default poof.
 */
using FirstPersonShooter.Models;

namespace FirstPersonShooter.Logic.EnemyBehaviours;

public class ExplosiveBarrelBehaviour : EnemyBehaviour
{
    public ExplosiveBarrelBehaviour()
    {
        
    }

    protected override void Act(Enemy enemy, MyGame game, GameState gameState)
    {
    }

    public override void Die(Enemy enemy, MyGame game, GameState gameState)
    {
        // Both are required; otherwise neither the explosion nor the sound happens.
        if(game.EffectsFactory == null) return;
        if (gameState.ActiveLevel == null) return;
        
        Effect? explosionEffect = game.EffectsFactory.GetExplosionEffect(enemy.Position, enemy.Damage);
        if (explosionEffect != null)
        {
            gameState.ActiveLevel.Effects.Add(explosionEffect);
        }
        
        var sound = game.SoundManager.GetSoundByName("sounds/explosion.wav");
        sound?.Play();
    }
}
