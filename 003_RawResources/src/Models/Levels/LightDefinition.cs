/*
 * Describes a point light by key, color, brightness and position; Clone copies it under a key
 * taken from a level, and Translate shifts its position.
 */
using System.Numerics;

namespace RawResources.Models.Levels;

public class LightDefinition
{
    public int Key { get; set; }
    public Vector3 Color { get; set; }
    public float Brightness { get; set; }
    public Vector3 Position { get; set; }
    public LightDefinition()
    {
        Key = -1;
        Color = new Vector3(0);
        Brightness = 100.0f;
        Position = new Vector3(0);
    }

    /// <summary>
    /// The clone is not added to level.Lights, so two clones made before either is added receive
    /// the same key.
    /// </summary>
    public LightDefinition Clone(LevelDefinition level)
    {
        return new LightDefinition
        {
            Key = level.GetNewLightKey(),
            Color = Color,
            Brightness = Brightness,
            Position = Position,
        };
    }
    public void Translate(float dx, float dy, float dz)
    {
        Position = new Vector3(Position.X + dx, Position.Y + dy, Position.Z + dz);
    }
}
