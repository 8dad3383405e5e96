using FirstPersonShooter.Logic;
using GameEngine.Graphics.Models;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// A door rises its Height to open and comes back down to close, a step each update. Up is
    /// negative Z.
    /// </summary>
    public class Door: ICollisionObject
    {
        private const float STEP = 2;
        private float raised;

        public Cube OriginalCube { get; set; }
        public IList<Quad> Quads { get; set; }
        public float Height { get; set; }
        public DoorStates DoorState { get; set; }
        public bool RequiresBlueKey { get; set; }
        public bool RequiresGreenKey { get; set; }
        public bool RequiresRedKey { get; set; }

        public Door()
        {
            this.OriginalCube = new Cube();
            this.Quads = new List<Quad>();
            this.Height = 0;
            this.DoorState = DoorStates.Closed;
            this.raised = 0;
        }

        /// <summary>
        /// A closed door starts opening and an open one starts closing; a moving door goes on.
        /// </summary>
        public void Activate()
        {
            if (this.DoorState == DoorStates.Closed)
            {
                this.DoorState = DoorStates.Opening;
            }
            else if (this.DoorState == DoorStates.Open)
            {
                this.DoorState = DoorStates.Closing;
            }
        }

        public void Update()
        {
            float step = 0;
            if (this.DoorState == DoorStates.Opening)
            {
                step = MathF.Min(STEP, this.Height - this.raised);
                if (this.raised + step >= this.Height) { this.DoorState = DoorStates.Open; }
            }
            else if (this.DoorState == DoorStates.Closing)
            {
                step = -MathF.Min(STEP, this.raised);
                if (this.raised + step <= 0) { this.DoorState = DoorStates.Closed; }
            }

            if (step == 0) { return; }

            this.raised += step;
            foreach (Quad quad in this.Quads)
            {
                quad.AddHeight(-step);
            }
        }

        /// <summary>
        /// The box where the door now is.
        /// </summary>
        public Cube GetCollisionCube()
        {
            Vector3 lift = new Vector3(0, 0, this.raised);
            return new Cube(
                new Vector3(this.OriginalCube.X1, this.OriginalCube.Y1, this.OriginalCube.Z1) - lift,
                new Vector3(this.OriginalCube.X2, this.OriginalCube.Y2, this.OriginalCube.Z2) - lift);
        }
    }
}
