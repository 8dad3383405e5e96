/*
 * Handles the player touching a teleporter in the active level. Only the first teleporter
 * overlapping the search area takes effect. It either marks victory, moves the player within the
 * level, or loads another level.
 */
using FirstPersonShooter.Models;
using System.Numerics;

namespace FirstPersonShooter.Logic;

public class TeleportActivator
{
    private readonly MyGame game;
    private readonly GameState gameState;
    
    public TeleportActivator(MyGame game, GameState gameState)
    {
        this.game = game;
        this.gameState = gameState;
    }
    
    public void CheckForAndUseTeleporter(Player player, Cube searchArea)
    {
        if(gameState.ActiveLevel == null) return;
        Level level = gameState.ActiveLevel;
        
        foreach (var teleporter in level.Teleporters)
        {
            if (teleporter.Cube.Intersects(searchArea))
            {
                if (teleporter.IsVictory)
                {
                    // Victory only sets the flag; the player is not moved.
                    player.IsVictorious = true;
                    break;
                }

                // Within the same level only the position changes and the teleport sound plays.
                // Another level goes through LevelChanger, which also clears the keys and swaps
                // the music, without this sound.
                if (teleporter.TargetLevelKey == level.Key)
                {
                    player.Position = teleporter.TargetPosition;
                    var sound = game.SoundManager.GetSoundByName("sounds/teleport.wav");
                    sound?.Play();
                }
                else
                {
                    LevelChanger levelChanger = new LevelChanger(game, gameState);
                    levelChanger.ChangeToLevel(teleporter.TargetLevelKey, teleporter.TargetPosition);
                }
                
                break;
            }
        }
    }
}
