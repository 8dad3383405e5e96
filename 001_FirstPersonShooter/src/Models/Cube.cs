using System.Numerics;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// An axis-aligned box held as eight corner points in the order of GeometryDefinition's
    /// vertices: bit 0 of the index picks the greater X, bit 1 the greater Y, bit 2 the greater Z.
    /// X1/X2, Y1/Y2 and Z1/Z2 are read from the points as they are now.
    /// </summary>
    public class Cube
    {
        public Vector3[] Points { get; private set; }

        public float X1 => Least.X;
        public float X2 => Greatest.X;
        public float Y1 => Least.Y;
        public float Y2 => Greatest.Y;
        public float Z1 => Least.Z;
        public float Z2 => Greatest.Z;

        public Vector3 Centroid => (Least + Greatest) / 2;

        private Vector3 Least
        {
            get
            {
                Vector3 least = Points[0];
                for (int i = 1; i < Points.Length; i++) { least = Vector3.Min(least, Points[i]); }
                return least;
            }
        }

        private Vector3 Greatest
        {
            get
            {
                Vector3 greatest = Points[0];
                for (int i = 1; i < Points.Length; i++) { greatest = Vector3.Max(greatest, Points[i]); }
                return greatest;
            }
        }

        public Cube()
        {
            Points = new Vector3[8];
        }

        public Cube(Vector3 min, Vector3 max) : this()
        {
            for (int i = 0; i < 8; i++)
            {
                Points[i] = new Vector3(
                    (i & 1) == 0 ? min.X : max.X,
                    (i & 2) == 0 ? min.Y : max.Y,
                    (i & 4) == 0 ? min.Z : max.Z);
            }
        }

        /// <summary>
        /// True when the two boxes overlap; boxes that only touch do not, so an entity can stand on
        /// a floor or lean on a wall.
        /// </summary>
        public bool Intersects(Cube other)
        {
            Vector3 least = Least;
            Vector3 greatest = Greatest;
            Vector3 otherLeast = other.Least;
            Vector3 otherGreatest = other.Greatest;
            return least.X < otherGreatest.X && greatest.X > otherLeast.X
                && least.Y < otherGreatest.Y && greatest.Y > otherLeast.Y
                && least.Z < otherGreatest.Z && greatest.Z > otherLeast.Z;
        }

        /// <summary>
        /// True when any part of the line segment lies in the box, its start included.
        /// </summary>
        public bool Intersects(Vector3 start, Vector3 end)
        {
            return ClipSegment(start, end, out _, out _);
        }

        /// <summary>
        /// Where the segment enters the box, and the outward normal of the face it enters by; both
        /// are null when the segment does not enter it, as when it starts inside.
        /// </summary>
        public void GetExactLineSegmentIntersection(Vector3 start, Vector3 end, out Vector3? normal, out Vector3? point)
        {
            normal = null;
            point = null;

            if (!ClipSegment(start, end, out float enter, out int axis) || axis < 0)
            {
                return;
            }

            Vector3 direction = end - start;
            point = start + direction * enter;
            float sign = -MathF.Sign(Component(direction, axis));
            normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
        }

        /// <summary>
        /// Slab test: the fraction of the segment where it enters the box, and the axis of the face
        /// it crosses there (-1 when it starts inside).
        /// </summary>
        private bool ClipSegment(Vector3 start, Vector3 end, out float enter, out int axis)
        {
            Vector3 min = Least;
            Vector3 max = Greatest;
            Vector3 direction = end - start;
            enter = 0;
            axis = -1;
            float exit = 1;

            for (int i = 0; i < 3; i++)
            {
                float s = Component(start, i);
                float d = Component(direction, i);
                float low = Component(min, i);
                float high = Component(max, i);

                if (d == 0)
                {
                    if (s < low || s > high) { return false; }
                    continue;
                }

                float t1 = (low - s) / d;
                float t2 = (high - s) / d;
                if (t1 > t2) { (t1, t2) = (t2, t1); }

                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = MathF.Min(exit, t2);
                if (enter > exit) { return false; }
            }

            return true;
        }

        private static float Component(Vector3 vector, int axis)
        {
            return axis == 0 ? vector.X : axis == 1 ? vector.Y : vector.Z;
        }
    }
}
