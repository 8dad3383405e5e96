using FirstPersonShooter.Logic;
using FirstPersonShooter.Logic.EnemyBehaviours;
using GameEngine.Graphics;
using RawResources.Models.Levels;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// An enemy standing at Position (its feet) and acting by its behaviour. Its box spans Width
    /// and Depth on each side, as PlayerCamera draws it, and Height upward (negative Z).
    /// </summary>
    public class Enemy: IPhysicsEntity, ICollisionObject
    {
        private readonly EnemyBehaviour behaviour;
        private readonly float depth;

        public int Key { get; private set; }
        public Vector3 Position { get; set; }
        public Vector3 Force { get; set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
        public int Damage { get; private set; }
        public Texture Texture { get; private set; }
        public HealthStats HealthStats { get; private set; }
        public bool IsActive { get; private set; }

        public Enemy(EnemyDefinition definition, Texture texture, Vector3 position, EnemyBehaviour behaviour)
        {
            this.behaviour = behaviour;
            this.Key = definition.Key;
            this.Position = position;
            this.Force = new Vector3(0);
            this.Width = definition.Width;
            this.Height = definition.Height;
            this.depth = definition.Depth;
            this.Damage = definition.Damage;
            this.Texture = texture;
            this.HealthStats = new HealthStats();
            this.HealthStats.SetAll(definition.Health, definition.Health, 0, 0);
            this.IsActive = true;
        }

        /// <summary>
        /// The behaviour acts; once the health is gone the enemy dies and leaves the level.
        /// </summary>
        public void Update(MyGame game, GameState gameState)
        {
            this.behaviour.Update(this, game, gameState);

            if (this.HealthStats.IsDead())
            {
                this.behaviour.Die(this, game, gameState);
                this.IsActive = false;
            }
        }

        public Cube GetCollisionCube()
        {
            return GetCollisionCubeAtPosition(this.Position);
        }

        /// <summary>
        /// Like the player's box, it hangs from 1 unit above the point up to Height more.
        /// </summary>
        public Cube GetCollisionCubeAtPosition(Vector3 point)
        {
            const float collisionHeightAdjustment = 1;

            Vector3 minPoint = new Vector3(point.X - this.Width, point.Y - this.depth, point.Z - collisionHeightAdjustment - this.Height);
            Vector3 maxPoint = new Vector3(point.X + this.Width, point.Y + this.depth, point.Z - collisionHeightAdjustment);

            return new Cube(minPoint, maxPoint);
        }

        /// <summary>
        /// A point outside the enemy's own box along the direction. The behaviours aim from
        /// Position, so the point lies on that line; like the player's, it clears the box's diagonal
        /// and half its width again.
        /// </summary>
        public Vector3 GetShootingOrigin(Vector3 direction)
        {
            float clearance = MathF.Sqrt(this.Width * this.Width + this.depth * this.depth) + this.Width + 1;

            return this.Position + Vector3.Normalize(direction) * clearance;
        }
    }
}
