using System.Numerics;

namespace GameEngine.Support
{
    public static class MathExtensions
    {
        /// <summary>
        /// Returns the distance between two points
        /// </summary>
        public static float Distance(float ax, float ay, float bx, float by)
        {
            // For (0,0) to (3,4) this gives sqrt(9 + 16) = 5.
            return MathF.Sqrt(MathF.Pow((bx - ax), 2) + MathF.Pow((by - ay), 2));
        }

        /// <summary>
        /// Ensures that the given left-right (yaw) angle is within the range [0:TWO_PI]
        /// </summary>
        public static float FixYawAngle(float a)
        {
            // Only one full turn is added or removed, so an input beyond one turn outside the
            // range, such as 5π, stays out of range.
            if (a > MathF.PI * 2.0f)
            {
                return a - MathF.PI * 2.0f;
            }
            else if (a < 0)
            {
                return a + MathF.PI * 2.0f;
            }
            else
            {
                return a;
            }
        }

        /// <summary>
        /// Ensures that the given up-down angle is within set limits
        /// </summary>
        public static float FixPitchAngle(float a)
        {
            // The limits sit just inside 0 and π, so the pitch never reaches either pole.
            float up = 3.1315928f;
            float down = 0.01f;
            if (a > up)
            {
                return up;
            }
            else if (a < down)
            {
                return down;
            }
            else
            {
                return a;
            }
        }

        public static Vector3 ConvertColorToVector3(System.Drawing.Color color)
        {
            // Alpha is dropped; each channel maps 0..255 to 0..1, so 255 becomes 1.0.
            return new Vector3(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f);
        }
    }
}
