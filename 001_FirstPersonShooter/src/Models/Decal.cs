/*
 * Decal only counts calls to Update: nothing here draws or moves its Quad, and once IsActive is
 * false it stays false.
 */
using GameEngine.Graphics.Models;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// A mark on a surface that lasts tickLimit updates.
    /// </summary>
    public class Decal
    {
        private readonly int tickLimit;
        private int ticks;

        public Quad Quad { get; private set; }
        public bool IsActive { get; private set; }

        public Decal(Quad quad, int tickLimit)
        {
            this.Quad = quad;
            this.tickLimit = tickLimit;
            this.ticks = 0;
            this.IsActive = true;
        }

        public void Update()
        {
            this.ticks++;
            // With tickLimit 3, the third Update turns the decal off; a limit of 0 or 1 ends it on
            // the first Update.
            if (this.ticks >= this.tickLimit)
            {
                this.IsActive = false;
            }
        }
    }
}
