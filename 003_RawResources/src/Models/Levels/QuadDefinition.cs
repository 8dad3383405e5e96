/*
 * Holds a four-point face and the keys of lights that affect it. Light keys round-trip through a
 * comma-separated string, and the axis checks tell whether all four points share one coordinate,
 * meaning the quad lies in a plane perpendicular to that axis.
 */
using System.Numerics;

namespace RawResources.Models.Levels;

public class QuadDefinition
{
    public IList<Vector3> Points { get; private set; }
    public IList<int> LightKeys { get; private set; }

    public QuadDefinition()
    {
        // Four zero points are made up front so Centroid and the axis checks can index 0 to 3.
        Points = new List<Vector3>();

        for (int i = 0; i < 4; i++)
        {
            Points.Add(new Vector3(0));
        }

        LightKeys = new List<int>();
    }

    /// <summary>
    /// For keys 1, 4 and 7 the result is "1,4,7"; an empty key list gives an empty string.
    /// </summary>
    public string LightKeysToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        for (int i = 0; i < LightKeys.Count; i++)
        {
            sb.Append(LightKeys[i].ToString());
            if (i != LightKeys.Count - 1) { sb.Append(","); } //dont do after last entry
        }

        return sb.ToString();
    }

    /// <summary>
    /// An empty string leaves the keys unchanged. The whole string is parsed into a list before
    /// Clear, so an entry such as "1,x" throws from int.Parse and the old keys stay.
    /// </summary>
    public void AddLightKeysFromString(string rawLightKeys)
    {
        if (rawLightKeys != "")
        {
            List<int> newLightKeys = rawLightKeys.Split(',').Select(i => int.Parse(i)).ToList();
            LightKeys.Clear();
            foreach (int key in newLightKeys)
            {
                LightKeys.Add((key));
            }
        }
    }

    /// <summary>
    /// Plain average of the four points: corners (0,0,0), (2,0,0), (0,2,0) and (2,2,0) give
    /// (1,1,0).
    /// </summary>
    public Vector3 Centroid
    {
        get
        {
            Vector3 p1 = Points[0];
            Vector3 p2 = Points[1];
            Vector3 p3 = Points[2];
            Vector3 p4 = Points[3];
            Vector3 result = new Vector3((p1.X + p2.X + p3.X + p4.X) / 4, (p1.Y + p2.Y + p3.Y + p4.Y) / 4, (p1.Z + p2.Z + p3.Z + p4.Z) / 4);
            return result;
        }
    }

    /// <summary>
    /// Floats are compared exactly, so points that differ only by rounding count as not equal.
    /// </summary>
    public bool IsXAxisEqual()
    {
        float x1 = Points[0].X;
        float x2 = Points[1].X;
        float x3 = Points[2].X;
        float x4 = Points[3].X;
        return x1 == x2 && x2 == x3 && x3 == x4;
    }

    public bool IsYAxisEqual()
    {
        float y1 = Points[0].Y;
        float y2 = Points[1].Y;
        float y3 = Points[2].Y;
        float y4 = Points[3].Y;
        return y1 == y2 && y2 == y3 && y3 == y4;
    }

    public bool IsZAxisEqual()
    {
        float z1 = Points[0].Z;
        float z2 = Points[1].Z;
        float z3 = Points[2].Z;
        float z4 = Points[3].Z;
        return z1 == z2 && z2 == z3 && z3 == z4;
    }
}
