/*
 * Describes one block of level geometry as eight corner vertices plus flags for collision, light,
 * teleporting and keyed doors. SetVertices lays the corners out as an axis-aligned box from two
 * opposite points. The Get*Points methods then read two corners to give the box's rectangle in one
 * plane each, while Translate moves the corners and Clone copies flags and corners into a new
 * instance. Quads is a separate list that nothing in this class fills.
 */
using System.Numerics;

namespace RawResources.Models.Levels;

public class GeometryDefinition
{
    public bool BlocksLight { get; set; }
    public bool BlocksCollision { get; set; }
    public bool UsesLighting { get; set; }
    public int TextureKey { get; set; }
    public IList<Vector3> Vertices { get; private set; }
    public IList<QuadDefinition> Quads { get; private set; }
    public bool IsTeleporter { get; set; }
    public int TeleportTargetLevelKey { get; set; }
    public int TeleportTargetNodeKey { get; set; }
    public bool IsDoor { get; set; }
    public bool RequiresBlueKey { get; set; }
    public bool RequiresRedKey { get; set; }
    public bool RequiresGreenKey { get; set; }

    public GeometryDefinition()
    {
        BlocksCollision = true;
        BlocksLight = true;
        TextureKey = -1;
        IsTeleporter = false;
        TeleportTargetLevelKey = -1;
        TeleportTargetNodeKey = -1;
        UsesLighting = true;
        Vertices = new List<Vector3>();
        // The list starts with eight zero vectors so SetVertices, Clone and the readers can use
        // indexes 0 to 7 without adding first.
        for (int i = 0; i < 8; i++)
        {
            Vertices.Add(new Vector3(0));
        }

        Quads = new List<QuadDefinition>();
        IsDoor = false;
        RequiresRedKey = false;
        RequiresBlueKey = false;
        RequiresGreenKey = false;
    }

    /// <summary>
    /// Index bits pick the source of each coordinate: bit 0 takes X from p2, bit 1 takes Y from p2,
    /// bit 2 takes Z from p2, otherwise p1. For example index 5 (binary 101) is (p2.X, p1.Y, p2.Z);
    /// index 0 is p1 and index 7 is p2.
    /// </summary>
    public void SetVertices(Vector3 p1, Vector3 p2)
    {
        Vertices[0] = new Vector3(p1.X, p1.Y, p1.Z);
        Vertices[1] = new Vector3(p2.X, p1.Y, p1.Z);
        Vertices[2] = new Vector3(p1.X, p2.Y, p1.Z);
        Vertices[3] = new Vector3(p2.X, p2.Y, p1.Z);
        Vertices[4] = new Vector3(p1.X, p1.Y, p2.Z);
        Vertices[5] = new Vector3(p2.X, p1.Y, p2.Z);
        Vertices[6] = new Vector3(p1.X, p2.Y, p2.Z);
        Vertices[7] = new Vector3(p2.X, p2.Y, p2.Z);
    }

    /// <summary>
    /// Corners 0 and 3 differ only in X and Y, so they give the box's rectangle in the XY plane;
    /// the zero result covers a vertex list that has been emptied.
    /// </summary>
    public (float x1, float y1, float x2, float y2) GetTopPoints()
    {
        if (Vertices.Count == 0)
        {
            return (0, 0, 0, 0);
        }
        else
        {
            Vector3 p1 = Vertices[0];
            Vector3 p2 = Vertices[3];
            return (p1.X, p1.Y, p2.X, p2.Y);
        }
    }

    /// <summary>
    /// Corners 0 and 5 differ in X and Z, so the tuple holds (x, z) pairs in its x/y slots, the XZ
    /// rectangle.
    /// </summary>
    public (float x1, float y1, float x2, float y2) GetFrontPoints()
    {
        if (Vertices.Count == 0)
        {
            return (0, 0, 0, 0);
        }
        else
        {
            Vector3 p1 = Vertices[0];
            Vector3 p2 = Vertices[5];
            return (p1.X, p1.Z, p2.X, p2.Z);
        }
    }

    /// <summary>
    /// Corners 0 and 6 differ in Y and Z, so the tuple holds (y, z) pairs, the YZ rectangle.
    /// </summary>
    public (float x1, float y1, float x2, float y2) GetLeftPoints()
    {
        if (Vertices.Count == 0)
        {
            return (0, 0, 0, 0);
        }
        else
        {
            Vector3 p1 = Vertices[0];
            Vector3 p2 = Vertices[6];
            return (p1.Y, p1.Z, p2.Y, p2.Z);
        }
    }

    public (Vector3 p1, Vector3 p2) GetPoints()
    {
        Vector3 p1 = new Vector3(Vertices[0].X, Vertices[0].Y, Vertices[0].Z); //bottom left corner
        Vector3 p2 = new Vector3(Vertices[7].X, Vertices[7].Y, Vertices[7].Z); //top right corner
        return (p1, p2);
    }

    /// <summary>
    /// Returns corner 0's Z, which after SetVertices is p1.Z.
    /// </summary>
    public float GetTopZ()
    {
        if (Vertices.Count == 0) { return 0; }
        else { return Vertices[0].Z; }
    }

    /// <summary>
    /// Vector3 is a struct, so each element is rebuilt and written back; changing a copy would
    /// leave the list entry where it was.
    /// </summary>
    public void Translate(float dx, float dy, float dz)
    {
        for (int i = 0; i < Vertices.Count; i++)
        {
            Vertices[i] = new Vector3(Vertices[i].X + dx, Vertices[i].Y + dy, Vertices[i].Z + dz);
        }
    }

    /// <summary>
    /// Flags and keys are copied one by one; the vertex loop writes into the eight slots the new
    /// instance's constructor made, so the copy's corners are independent values.
    /// </summary>
    public GeometryDefinition Clone()
    {
        GeometryDefinition result = new GeometryDefinition
        {
            BlocksCollision = BlocksCollision,
            BlocksLight = BlocksLight,
            IsDoor = IsDoor,
            IsTeleporter = IsTeleporter,
            TextureKey = TextureKey,
            UsesLighting = UsesLighting,
            TeleportTargetLevelKey = TeleportTargetLevelKey,
            TeleportTargetNodeKey = TeleportTargetNodeKey,
            RequiresBlueKey = RequiresBlueKey,
            RequiresGreenKey = RequiresGreenKey,
            RequiresRedKey = RequiresRedKey
        };

        for (int i = 0; i < Vertices.Count; i++)
        {
            result.Vertices[i] = Vertices[i];
        }

        return result;
    }
}
