/*
 * Describes a point light whose position, color and brightness are fixed at construction; Key
 * stays settable.
 */
using System.Numerics;

namespace GameEngine.Graphics.Models
{
    public class Light
    {
        public int Key { get; set; }
        public Vector3 Color { get; private set; }
        public float Brightness { get; private set; }
        public Vector3 Position { get; private set; }

        public Light()
        {
            Key = -1;
            Position = new Vector3(0.0f, 0.0f, 0.0f);
            Color = new Vector3(1.0f, 1.0f, 1.0f);
            Brightness = 1.0f;
        }

        /// <summary>
        /// Quads compares lights by reference, while Quad's batch identifier uses only Key.
        /// </summary>
        public Light(int key, Vector3 position, Vector3 color, float brightness)
        {
            Key = key;
            Position = position;
            Color = color;
            Brightness = brightness;
        }
    }
}
