/*
 * Makes an enemy that wakes and sleeps like any other but never moves or attacks.
 */
using FirstPersonShooter.Models;

namespace FirstPersonShooter.Logic.EnemyBehaviours;

public class PassiveEnemyBehaviour : EnemyBehaviour
{
    public PassiveEnemyBehaviour()
    {
        
    }
    
    protected override void Act(Enemy enemy, MyGame game, GameState gameState)
    {
        // donothing
    }
}
