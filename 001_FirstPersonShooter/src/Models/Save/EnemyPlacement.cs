/*
 * Records one enemy by key, with its health and position.
 */
using System.Numerics;

namespace FirstPersonShooter.Models.Save
{
    public class EnemyPlacement
    {
        public int EnemyKey { get; set; }
        public int Health { get; set; }
        public Vector3 Position { get; set; }

        public EnemyPlacement()
        {
        }
    }
}
