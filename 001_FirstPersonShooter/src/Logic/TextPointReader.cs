/*
 * Finds a text point overlapping a search area in the active level and hands its text to the
 * shared NodeReader for display.
 */
using FirstPersonShooter.Models;

namespace FirstPersonShooter.Logic;

public class TextPointReader
{
    private readonly GameState gameState;
    
    public TextPointReader(GameState gameState)
    {
        this.gameState = gameState;
    }

    public bool AttemptToReadText(Cube searchArea)
    {
        TextPoint? pointInArea = GetTextPointInArea(searchArea);
        if (pointInArea != null)
        {
            // Puts the NodeReader into reading mode and restarts its input delay.
            gameState.NodeReader.ReadText(pointInArea.Text);
            return true;
        }

        return false;
    }

    private TextPoint? GetTextPointInArea(Cube searchArea)
    {
        if(gameState.ActiveLevel == null) return null;
        
        foreach (TextPoint textPoint in gameState.ActiveLevel.TextPoints)
        {
            Cube textPointCube = textPoint.GetCollisionCube();
            // Returns the first overlap in list order, so when points overlap, the earlier one
            // wins.
            if(searchArea.Intersects(textPointCube)) return textPoint;
        }
        return null;
    }

    public bool IsTextAvailableToRead(Cube searchArea)
    {
        // Same search as AttemptToReadText but without starting a read.
        return GetTextPointInArea(searchArea) != null;
    }
}
