/*
 * Data for a teleport volume: its Cube, the level key and position it sends to, and a victory
 * flag. TargetLevelKey defaults to -1.
 */
using System.Numerics;

namespace FirstPersonShooter.Models
{
    public class Teleporter
    {
        public int TargetLevelKey { get; set; }
        public Vector3 TargetPosition { get; set; }
        public bool IsVictory { get; set; }
        public Cube Cube { get; set; }

        public Teleporter()
        {
            this.TargetLevelKey = -1;
            this.TargetPosition = new Vector3();
            this.Cube = new Cube();
        }
    }
}
