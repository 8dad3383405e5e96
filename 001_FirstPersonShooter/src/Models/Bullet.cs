/*
 * Each Update tests the segment from Position to one step ahead against the collision detector: a
 * hit goes to Hit, and a clear path goes to MoveTo, which advances the shot and records its trail.
 * Hit applies damage or adds a decal, then either reflects the direction or ends the shot. End is
 * the only place a shot stops. It pins the final position, may add an explosion to the active
 * level, and is the only code that turns IsActive false.
 */
using FirstPersonShooter.Factories;
using FirstPersonShooter.Logic;
using GameEngine.Graphics;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// A shot in flight. Each update it moves distance along its direction and stops at what it
    /// hits: it hurts the player or an enemy, marks a wall or door and bounces off it while bounces
    /// remain. A shot that triggers area damage leaves an explosion where it ends.
    /// </summary>
    public class Bullet
    {
        private readonly ICollisionObject shooter;
        /// <summary>
        /// Not normalised here, so each update covers direction times distance; a bounce replaces
        /// it with its reflection.
        /// </summary>
        private Vector3 direction;
        private readonly float distance;
        private readonly int damage;
        /// <summary>
        /// Counts down on hits against anything that is neither the player nor an enemy; see Hit
        /// for how it is spent.
        /// </summary>
        private int bouncesLeft;
        /// <summary>
        /// Number of updates after which the shot ends wherever it is, whether it hit anything or
        /// not.
        /// </summary>
        private readonly int timeout;
        private readonly bool triggersAreaDamage;
        private int ticks;

        public Vector3 Position { get; private set; }
        public float Size { get; private set; }
        public Texture Texture { get; private set; }
        public Vector3[] TrailPoints { get; private set; }
        public Texture[] TrailTextures { get; private set; }
        public bool IsActive { get; private set; }

        public Bullet(ICollisionObject shooter, Vector3 origin, Vector3 direction, float distance, int damage, Texture texture, Texture[] trailTextures, int amountOfBounces, int timeout, bool triggersAreaDamage)
        {
            this.shooter = shooter;
            this.Position = origin;
            this.direction = direction;
            this.distance = distance;
            this.damage = damage;
            this.Texture = texture;
            this.TrailTextures = trailTextures;
            this.bouncesLeft = amountOfBounces;
            this.timeout = timeout;
            this.triggersAreaDamage = triggersAreaDamage;
            this.Size = 8;
            this.TrailPoints = Array.Empty<Vector3>();
            this.ticks = 0;
            this.IsActive = true;
        }

        public void Update(MyGame game, GameState gameState)
        {
            Vector3 start = this.Position;
            // The whole step is tested as one segment, so anything along it stops the shot at the
            // hit point rather than at end.
            Vector3 end = start + this.direction * this.distance;

            if (gameState.CollisionDetector.IsBulletCollisionDetected(this.shooter, start, end, out Vector3? point, out Vector3? normal, out ICollisionObject? hit))
            {
                // A hit reported without a point is treated as happening at the segment's start.
                Hit(game, gameState, hit, point ?? start, normal);
            }
            else
            {
                MoveTo(end);
            }

            // Ticks count every update, including the one in which a hit ended the shot.
            this.ticks++;
            // IsActive is checked so a shot already ended by a hit this update is not ended again,
            // which would add a second explosion. With timeout 1, a shot that hits nothing ends
            // after its first step, at end.
            if (this.IsActive && this.ticks >= this.timeout)
            {
                End(game, gameState, this.Position);
            }
        }

        private void Hit(MyGame game, GameState gameState, ICollisionObject? hit, Vector3 point, Vector3? normal)
        {
            // The player takes the damage through ApplyDamage and gets no decal.
            if (hit is Player player)
            {
                player.ApplyDamage(game, this.damage);
                End(game, gameState, point);
            }
            else if (hit is Enemy enemy)
            {
                // Enemies lose health directly through HealthStats, clamped at 0, and their armour
                // is not touched.
                enemy.HealthStats.AddHealth(-this.damage);
                // Without a reported normal, the mark faces back along the shot's direction.
                AddDecal(game, gameState, DecalTypes.BodyHit, point, normal ?? -this.direction);
                End(game, gameState, point);
            }
            else
            {
                // A hit without a normal leaves no mark and cannot bounce, so it ends the shot
                // whatever bounces remain.
                if (normal != null)
                {
                    AddDecal(game, gameState, DecalTypes.BulletHole, point, normal.Value);
                }

                // Decremented before the test: with amountOfBounces 3, the first two surface hits
                // bounce and the third ends the shot; with 1 or less, the first hit ends it.
                this.bouncesLeft--;
                if (this.bouncesLeft > 0 && normal != null)
                {
                    this.direction = Vector3.Reflect(this.direction, normal.Value);
                    // The shot restarts offset from the hit point by the normal, so the next
                    // segment does not begin on the surface it just struck; the hit point itself
                    // never enters the trail.
                    MoveTo(point + normal.Value);
                }
                else
                {
                    End(game, gameState, point);
                }
            }
        }

        private void End(MyGame game, GameState gameState, Vector3 point)
        {
            // Position is set directly rather than through MoveTo, so the final point is not added
            // to the trail.
            this.Position = point;
            this.IsActive = false;

            // No explosion is added without an effects factory or an active level; the bullet's
            // damage is passed on to the explosion.
            if (this.triggersAreaDamage && game.EffectsFactory != null && gameState.ActiveLevel != null)
            {
                gameState.ActiveLevel.Effects.Add(game.EffectsFactory.GetExplosionEffect(point, this.damage));
            }
        }

        private void AddDecal(MyGame game, GameState gameState, DecalTypes decalType, Vector3 point, Vector3 normal)
        {
            // A missing decal factory, a null decal or no active level each drop the mark without
            // error.
            Decal? decal = game.DecalFactory?.GetDecal(decalType, point, normal);
            if (decal != null && gameState.ActiveLevel != null)
            {
                gameState.ActiveLevel.Decals.Add(decal);
            }
        }

        /// <summary>
        /// The trail keeps the latest earlier positions, one for each trail texture.
        /// </summary>
        private void MoveTo(Vector3 next)
        {
            // With no trail textures nothing is recorded, and TrailPoints stays empty.
            if (this.TrailTextures.Length > 0)
            {
                // Trace with three trail textures, moving from p0 through p4: the trail becomes
                // [p0], then [p1, p0], then [p2, p1, p0], then [p3, p2, p1]. The newest point
                // comes first and the oldest is dropped.
                this.TrailPoints = new[] { this.Position }.Concat(this.TrailPoints).Take(this.TrailTextures.Length).ToArray();
            }
            this.Position = next;
        }
    }
}
