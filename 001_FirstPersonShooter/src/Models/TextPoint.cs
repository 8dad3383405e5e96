/*
 * Places readable text at a point and gives it a collision box 32 by 32 across X and Y and flat in
 * Z, with min and max Z both at the point's Z. The constructor wraps the text once, so no run
 * between line breaks is longer than 25 characters.
 */
using FirstPersonShooter.Logic;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    public class TextPoint: ICollisionObject
    {
        public Vector3 Position { get; private set; }
        public string Text { get; private set; }

        public TextPoint(Vector3 position, string text)
        {
            this.Position = position;
            this.Text = AdjustTextToFit(text);
        }

        public Cube GetCollisionCube()
        {
            return GetCollisionCubeAtPosition(this.Position);
        }

        public Cube GetCollisionCubeAtPosition(Vector3 point)
        {
            const float halfWidth = 16;

            Vector3 minPoint = new Vector3(point.X - halfWidth, point.Y - halfWidth, point.Z);
            Vector3 maxPoint = new Vector3(point.X + halfWidth, point.Y + halfWidth, point.Z);

            return new Cube(minPoint, maxPoint);
        }

        private string AdjustTextToFit(string raw)
        {
            string fit = "";
            int step = 0;

            for(int i = 0; i < raw.Length; i++)
            {
                fit += raw[i].ToString();

                if(raw[i] != '\n')
                {
                    step++;
                } else
                {
                    step = 0;
                }

                // Example: 30 characters with no newline come out as 25, a line break, then 5.
                // Text of exactly 25 gets a trailing line break, and an existing newline resets
                // the count.
                if(step == 25)
                {
                    fit += '\n';
                    step = 0;
                }
            }

            return fit;
        }
    }
}
