/*
 * Records one pickup by key, with its position.
 */
using System.Numerics;

namespace FirstPersonShooter.Models.Save
{
    public class PickupPlacement
    {
        public int PickupKey { get; set; }

        public Vector3 Position { get; set; }

        public PickupPlacement()
        {
        }
    }
}
