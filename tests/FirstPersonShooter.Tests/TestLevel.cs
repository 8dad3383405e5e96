using System.Numerics;
using FirstPersonShooter.Models;
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using GameEngine.Input;

namespace FirstPersonShooter.Tests;

/// <summary>
/// A small level built with the program's own classes: a floor of 64-unit tiles with its top at
/// Z 0 (Z grows downward), and boxes put on it. The player starts with the content's definition.
/// </summary>
public sealed class TestLevel
{
    private static readonly Texture Plain = new Texture(0, 1, 1, new byte[] { 255, 255, 255, 255 }, 0, false);

    public GameState State { get; }
    public Level Level { get; } = new Level { Key = 0 };
    public Player Player => State.Player!;

    public TestLevel(MyGame game, int size = 8)
    {
        State = new GameState(game) { Player = game.PlayerFactory.GetPlayer() };
        State.ActiveLevel = Level;
        Player.PitchAngle = MathF.PI / 2;
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++) { Box(x * 64, y * 64, 0, x * 64 + 64, y * 64 + 64, 16); }
        }
    }

    /// <summary>
    /// A blocking box from its least to its greatest corner, with quads on its top and sides: the
    /// collision checks find geometry through the cells of its quads, as in the shipped levels.
    /// </summary>
    public Geometry Box(float x1, float y1, float z1, float x2, float y2, float z2)
    {
        var faces = new[]
        {
            new Vector3[] { new(x1, y1, z1), new(x2, y1, z1), new(x1, y2, z1), new(x2, y2, z1) },
            new Vector3[] { new(x1, y1, z1), new(x1, y2, z1), new(x1, y1, z2), new(x1, y2, z2) },
            new Vector3[] { new(x2, y1, z1), new(x2, y2, z1), new(x2, y1, z2), new(x2, y2, z2) },
            new Vector3[] { new(x1, y1, z1), new(x2, y1, z1), new(x1, y1, z2), new(x2, y1, z2) },
            new Vector3[] { new(x1, y2, z1), new(x2, y2, z1), new(x1, y2, z2), new(x2, y2, z2) },
        };
        var quads = faces.Select(points => new Quad(points, Plain, new List<Light>(), false, false)).ToList();
        var geometry = new Geometry { Cube = new Cube(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), Quads = quads };
        Level.Geometry.Add(geometry);
        return geometry;
    }

    /// <summary>Fills the caches once the level is built, as LevelFactory does.</summary>
    public TestLevel Ready()
    {
        Level.SetCaches();
        return this;
    }

    public TestLevel Update(MyGame game, InputState input, int ticks = 1)
    {
        for (int i = 0; i < ticks; i++) { State.Update(game, input); }
        return this;
    }

    public TestLevel Update(MyGame game, int ticks = 1) => Update(game, new InputState(), ticks);
}
