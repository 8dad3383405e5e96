/*
 * Holds one level's lights, geometry boxes, nodes and ambient settings, and hands out fresh light
 * and node keys that the light and node Clone methods use.
 */
using System.Numerics;

namespace RawResources.Models.Levels;

public class LevelDefinition
{
    public IList<LightDefinition> Lights { get; private set; }
    public IList<GeometryDefinition> Geometry { get; private set; }
    public IList<NodeDefinition> Nodes { get; set; }
    public int Key { get; set; }
    public string Name { get; set; }
    public LightDefinition AmbientLight { get; private set; }
    public int AmbientSoundKey { get; set; }
    public int SkyBoxTextureKey { get; set; }

    public LevelDefinition()
    {
        Lights = new List<LightDefinition>();
        Geometry = new List<GeometryDefinition>();
        Nodes = new List<NodeDefinition>();
        Key = -1;
        Name = string.Empty;
        // Only Color is changed, so the ambient light keeps the LightDefinition default brightness
        // of 100.
        AmbientLight = new LightDefinition
        {
            Color = new Vector3(1.0f), //default to 100% brightness (white)
        };
        AmbientSoundKey = -1;
        SkyBoxTextureKey = -1;
    }

    public override string ToString()
    {
        return Name;
    }
    /// <summary>
    /// True when any geometry box in the level has at least one quad.
    /// </summary>
    public bool HasQuadsInGeometry()
    {
        return Geometry.SelectMany(x => x.Quads).Count() != 0;
    }

    /// <summary>
    /// The next key is one above the highest, or 0 for an empty list; keys 0, 2 and 5 give 6, and
    /// gaps are not reused.
    /// </summary>
    public int GetNewLightKey()
    {
        int result = 0;
        if (Lights.Count != 0)
        {
            result = Lights.Max(x => x.Key) + 1;
        }

        return result;
    }
    /// <summary>
    /// Same rule as for lights, applied to Nodes.
    /// </summary>
    public int GetNewNodeKey()
    {
        int result = 0;
        if (Nodes.Count != 0)
        {
            result = Nodes.Max(x => x.Key) + 1;
        }

        return result;
    }
}
