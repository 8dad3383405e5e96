using FirstPersonShooter.Logic;
using GameEngine.Graphics.Models;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// A box of level geometry with the quads drawn on it.
    /// </summary>
    public class Geometry: ICollisionObject
    {
        public bool BlocksCollision { get; set; }
        public Cube Cube { get; set; }
        public IList<Quad> Quads { get; set; }

        public Geometry()
        {
            BlocksCollision = true;
            Cube = new Cube();
            Quads = new List<Quad>();
        }

        /// <summary>
        /// Steps the quads' texture animations.
        /// </summary>
        public void Update()
        {
            foreach (Quad quad in Quads)
            {
                quad.Update();
            }
        }

        public Cube GetCollisionCube()
        {
            return Cube;
        }
    }
}
