using FirstPersonShooter.Logic;
using GameEngine.Graphics;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// An animation played once where something happened. One with damage hurts, once, the player
    /// and the enemies within its reach.
    /// </summary>
    public class Effect
    {
        private readonly Texture[] frames;
        private readonly float frameSpeed;
        private readonly float reach;
        private readonly int damage;
        private float frame;
        private bool hasDamaged;

        public EffectType EffectType { get; private set; }
        public Vector3 Position { get; private set; }
        public float Size { get; private set; }
        public Texture Texture { get; private set; }
        public bool IsActive { get; private set; }

        /// <param name="frameSpeed">Frames shown a second, at 60 updates a second.</param>
        /// <param name="size">How large it is drawn.</param>
        /// <param name="reach">How far from its position its damage reaches.</param>
        public Effect(EffectType effectType, Vector3 position, Texture[] frames, float frameSpeed, float size, float reach, int damage)
        {
            this.EffectType = effectType;
            this.Position = position;
            this.frames = frames;
            this.frameSpeed = frameSpeed;
            this.Size = size;
            this.reach = reach;
            this.damage = damage;
            this.frame = 0;
            this.hasDamaged = false;
            // An effect with no frames has nothing to show and ends at once.
            this.IsActive = frames.Length > 0;
            this.Texture = frames.Length > 0 ? frames[0] : null!;
        }

        public void Update(MyGame game, GameState gameState)
        {
            if (this.damage > 0 && !this.hasDamaged)
            {
                this.hasDamaged = true;
                ApplyDamage(game, gameState);
            }

            this.frame += this.frameSpeed / 60f;
            if ((int)this.frame >= this.frames.Length)
            {
                this.IsActive = false;
                return;
            }
            this.Texture = this.frames[(int)this.frame];
        }

        private void ApplyDamage(MyGame game, GameState gameState)
        {
            if (gameState.Player != null && IsWithinReach(gameState.Player.GetCollisionCube()))
            {
                gameState.Player.ApplyDamage(game, this.damage);
            }

            if (gameState.ActiveLevel == null) { return; }
            foreach (Enemy enemy in gameState.ActiveLevel.Enemies)
            {
                if (IsWithinReach(enemy.GetCollisionCube()))
                {
                    enemy.HealthStats.AddHealth(-this.damage);
                }
            }
        }

        private bool IsWithinReach(Cube cube)
        {
            Vector3 nearest = Vector3.Clamp(this.Position, new Vector3(cube.X1, cube.Y1, cube.Z1), new Vector3(cube.X2, cube.Y2, cube.Z2));
            return Vector3.Distance(nearest, this.Position) <= this.reach;
        }
    }
}
