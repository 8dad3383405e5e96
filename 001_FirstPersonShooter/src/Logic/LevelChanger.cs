/*
 * Switches the game to another level, stopping the current music and starting the new level's
 * music around the switch.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using System.Numerics;

namespace FirstPersonShooter.Logic;

public class LevelChanger
{
    private readonly MyGame game;
    private readonly GameState gameState;
    
    public LevelChanger(MyGame game, GameState gameState)
    {
        this.game = game;
        this.gameState = gameState;
    }
    
    public void ChangeToLevel(int levelKey, Vector3? position)
    {
        // Without a factory or player nothing changes, not even the music.
        if (game.LevelFactory == null) return;
        if (gameState.Player == null) return;
        
        game.StopBackgroundMusic();
        
        // Keys do not carry over into another level, even when the target is the same level key.
        gameState.Player.Inventory.HasBlueKey = false;
        gameState.Player.Inventory.HasGreenKey = false;
        gameState.Player.Inventory.HasRedKey = false;
        
        Level level = game.LevelFactory.GetLevel(levelKey);
        gameState.ActiveLevel = level;
        
        // A given target position wins; with null the player goes to the level's start.
        if(position != null) gameState.Player.Position = position.Value;
        else gameState.Player.Position = level.StartPosition;
        
        game.BackgroundMusic = level.BackgroundMusic;
        game.PlayBackgroundMusic();
    }
}
