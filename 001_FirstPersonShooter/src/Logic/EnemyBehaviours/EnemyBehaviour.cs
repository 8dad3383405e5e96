/*
 * Shared base for enemy behaviours: a two-state machine that wakes an enemy when it first sees the
 * player and calls the subclass's Act each tick while awake. It sleeps again after 120 consecutive
 * unseen ticks. It also supplies sight, distance, aiming and random-timer helpers and a default
 * death effect.
 */
using FirstPersonShooter.Models;
using System.Numerics;

namespace FirstPersonShooter.Logic.EnemyBehaviours;

public abstract class EnemyBehaviour
{
    private readonly int SIGHT_RANGE = 1024;
    
    protected States state;
    protected readonly int TICKS_WITHOUT_SEEING_PLAYER = 120;
    protected int unseenPlayerTicks;

    protected enum States { Inactive, Active }

    public EnemyBehaviour()
    {
        state = States.Inactive;
        unseenPlayerTicks = 0;
    }
    
    public void Update(Enemy enemy, MyGame game, GameState gameState)
    {
        if (state == States.Inactive)
        {
            // Act is not called on the tick the enemy wakes; it starts on the next update.
            if(CanSeePlayer(enemy, gameState)) state = States.Active;
        }
        else if(state == States.Active)
        {
            Act(enemy, game, gameState);

            if (!CanSeePlayer(enemy, gameState))
            {
                if (unseenPlayerTicks < TICKS_WITHOUT_SEEING_PLAYER) unseenPlayerTicks++;
                // The counter is not cleared on sleeping, so after waking, one unseen tick before
                // any seen tick returns the enemy to Inactive.
                if (unseenPlayerTicks >= TICKS_WITHOUT_SEEING_PLAYER) state = States.Inactive;
            }
            else unseenPlayerTicks = 0;
        }
    }
    
    protected abstract void Act(Enemy enemy, MyGame game, GameState gameState);

    public virtual void Die(Enemy enemy, MyGame game, GameState gameState)
    {
        // Without a factory or level, the method returns before the sound too, so nothing happens
        // at all.
        if(game.EffectsFactory == null) return;
        if (gameState.ActiveLevel == null) return;
        
        Effect? poofEffect = game.EffectsFactory.GetPoofEffect(enemy.Position);
        if (poofEffect != null) gameState.ActiveLevel.Effects.Add(poofEffect);

        var sound = game.SoundManager.GetSoundByName("sounds/monster-death.wav");
        sound?.Play();
    }

    protected bool CanSeePlayer(Enemy enemy, GameState gameState)
    {
        if (gameState.Player == null) return false;
        // Compares the midpoints of both bodies, since a position minus half the height is the
        // centre; the line of sight is tested only under 1024 units.
        Vector3 enemyPoint = enemy.Position - new Vector3(0, 0, enemy.Height / 2);
        Vector3 playerPoint = gameState.Player.Position - new Vector3(0, 0, gameState.Player.Height / 2);
        
        if (Vector3.Distance(enemyPoint, playerPoint) >= SIGHT_RANGE) return false;
        
        return gameState.CollisionDetector.IsPointVisible(enemyPoint, playerPoint);
    }

    protected bool IsPlayerInArea(Enemy enemy, Player player, int distance)
    {
        // Uses raw positions, not midpoints, and the bound is inclusive.
        return Vector3.Distance(enemy.Position, player.Position) <= distance;
    }

    protected Vector3 GetDirectionToPlayer(Enemy enemy, Player player)
    {
        Vector3 enemyPos = enemy.Position;
        // Aims from the enemy's position at the player's midpoint, normalized to unit length.
        Vector3 shootingTowards = player.Position - new Vector3(0, 0, player.Height / 2);

        return Vector3.Normalize(shootingTowards - enemyPos);
    }

    protected int GetRandomTick(int from, int to)
    {
        Random random = new Random();
        // The upper bound is exclusive: GetRandomTick(0, 5) returns 0 to 4.
        return random.Next(from, to);
    }
}
