/*
 * Turns one shot request into Bullet objects and appends them to the active level's Bullets list.
 * The constructor looks up seven weapon textures once. ShootWeapon fires only when all seven
 * textures and an active level are present. It then picks a range value, spread, texture, bounce
 * count and timeout for the shooting type, and perturbs the aim with GenerateNoise. For the
 * shotgun type, GetShotGunDirections first fans the aim into nine directions using the two
 * quaternion rotation helpers. Nothing is moved or hit-tested here; the level's list is the only
 * output.
 */
using FirstPersonShooter.Models;
using GameEngine;
using GameEngine.Graphics;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Logic
{
    public class BulletLauncher
    {
        private readonly GameState gameState;
        /// <summary>
        /// These are nullable so that a lookup without a result can be stored. ShootWeapon checks
        /// every one of them before firing.
        /// </summary>
        private readonly Texture? bulletTexture;
        private readonly Texture? fireBallTexture;
        private readonly Texture? lightningBallTexture;
        private readonly Texture? magicBallTexture;
        private readonly Texture? redLaserTexture1;
        private readonly Texture? redLaserTexture2;
        private readonly Texture? redLaserTexture3;

        /// <summary>
        /// An object that handles shooting bullets
        /// </summary>
        /// <param name="gameState">Your game state</param>
        /// <param name="textureManager">A texture manager</param>
        public BulletLauncher(GameState gameState, TextureManager textureManager)
        {
            this.gameState = gameState;
            // Each lookup runs only once, here. A texture that is absent now stays null for this
            // launcher's lifetime and blocks all shooting.
            bulletTexture = textureManager.GetTextureByName("graphics/weapons/bullet.png");
            fireBallTexture = textureManager.GetTextureByName("graphics/weapons/fireball.png");
            lightningBallTexture = textureManager.GetTextureByName("graphics/weapons/lightingball.png");
            magicBallTexture = textureManager.GetTextureByName("graphics/weapons/magicball.png");
            redLaserTexture1 = textureManager.GetTextureByName("graphics/weapons/red-laser-1.png");
            redLaserTexture2 = textureManager.GetTextureByName("graphics/weapons/red-laser-2.png");
            redLaserTexture3 = textureManager.GetTextureByName("graphics/weapons/red-laser-3.png");
        }

        /// <summary>
        /// Shoot a weapon with the specified info
        /// </summary>
        /// <param name="shooter">Who is shooting</param>
        /// <param name="shootingType">What shooting type</param>
        /// <param name="damage">How much damage when hit</param>
        /// <param name="origin">Where do we shoot from</param>
        /// <param name="direction">What direction to shoot in</param>
        public void ShootWeapon(ICollisionObject shooter, ShootingTypes shootingType, int damage, Vector3 origin, Vector3 direction)
        {
            // If any single texture is missing, every shooting type is stopped, not only the type
            // that uses it. The call then returns without adding a bullet.
            if(bulletTexture == null) { return; }
            if (fireBallTexture == null) { return; }
            if (redLaserTexture1 == null) { return; }
            if (redLaserTexture2 == null) { return; }
            if (redLaserTexture3 == null) { return; }
            if (lightningBallTexture == null) { return; }
            if (magicBallTexture == null) { return; }

            // The level is read once, so every branch below appends to the same level.
            var activeLevel = gameState.ActiveLevel;
            if(activeLevel == null) { return; }
             
            // The branches are separate ifs, but one enum value matches at most one of them. A
            // shooting type without a branch adds nothing.
            if(shootingType == ShootingTypes.Gun_SingleShotAccurate)
            {
                // Accurate gun: range value 50, noise of at most 0.0125 per axis, one bounce and
                // timeout 120.
                float distance = 50;

                float NoiseFactor = 0.0125f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;

                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, bulletTexture, Array.Empty<Texture>(), amountOfBounces: 1, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            // Turret: a shorter range value of 20, a wider spread of 0.02 and two bounces.
            if (shootingType == ShootingTypes.BulletTurret)
            {
                
                float distance = 20;

                float NoiseFactor = 0.02f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;

                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, bulletTexture, Array.Empty<Texture>(), amountOfBounces: 2, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            // Loose gun: the spread is 0.03 and the range value is 90, the largest of any type.
            if (shootingType == ShootingTypes.Gun_SingleShotLoose)
            {
                float distance = 90;

                float NoiseFactor = 0.03f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;

                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, bulletTexture, Array.Empty<Texture>(), amountOfBounces: 1, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            // Knife: the aim is used exactly, with no noise. It has range value 8 and timeout 1,
            // the shortest timeout of any type.
            if (shootingType == ShootingTypes.Knife)
            {
                var bullet = new Bullet(shooter, origin, direction, 8f, damage, bulletTexture, Array.Empty<Texture>(), amountOfBounces: 1, timeout: 1, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            // Rocket: the aim gets no noise and the bullet has eight bounces. This is the only
            // type created with triggersAreaDamage set.
            if (shootingType == ShootingTypes.Rocket)
            {
                float distance = 15;
                var bullet = new Bullet(shooter, origin, direction, distance, damage, fireBallTexture, Array.Empty<Texture>(), amountOfBounces: 8, timeout: 120, triggersAreaDamage: true);
                activeLevel.Bullets.Add(bullet);
            }
            // Shotgun: nine pellets, each carrying the full damage value, fanned 5 degrees apart.
            // Each pellet gets its own noise of up to 0.035 per axis. Its timeout of 20 is shorter
            // than the 120 used by the gun types.
            if(shootingType == ShootingTypes.Gun_ShotgunSpread)
            {
                float distance = 40;

                float NoiseFactor = 0.035f;
                float angleDegrees = 5;
                var noiseDirections = GetShotGunDirections(direction, angleDegrees);
                for(int i = 0; i < noiseDirections.Length; i++)
                {
                    // Noise is drawn inside the loop, so each pellet deviates on its own rather
                    // than the whole pattern shifting together.
                    var noise = GenerateNoise(NoiseFactor);
                    var noisedDirection = noiseDirections[i] + noise;
                    var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, bulletTexture, Array.Empty<Texture>(), amountOfBounces: 1, timeout: 20, triggersAreaDamage: false);
                    activeLevel.Bullets.Add(bullet);
                }
            }
            // Fireball: it uses the same texture and eight bounces as the rocket, but adds 0.01
            // noise and leaves area damage off.
            if (shootingType == ShootingTypes.FireBall_SingleShotSlowAccurate)
            {
                float distance = 15;

                float NoiseFactor = 0.01f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;

                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, fireBallTexture, Array.Empty<Texture>(), amountOfBounces: 8, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            // Laser: the primary texture and all six entries of the texture array are red-laser-1.
            if(shootingType == ShootingTypes.Laser_SingleShotAccurate)
            {
                float distance = 15;

                float NoiseFactor = 0.0125f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;
                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, redLaserTexture1, new Texture[] {redLaserTexture1, redLaserTexture1, redLaserTexture1, redLaserTexture1, redLaserTexture1, redLaserTexture1 }, amountOfBounces: 1, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            // Lightning and magic balls share noise 0.01 and 12 bounces, the most of any type.
            // Only their textures differ.
            if(shootingType == ShootingTypes.LightningBall_Accurate)
            {
                float distance = 15;

                float NoiseFactor = 0.01f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;
                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, lightningBallTexture, Array.Empty<Texture>(), amountOfBounces: 12, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
            if(shootingType == ShootingTypes.MagicBall_Accurate)
            {
                float distance = 15;

                float NoiseFactor = 0.01f;
                var noise = GenerateNoise(NoiseFactor);
                var noisedDirection = direction + noise;
                var bullet = new Bullet(shooter, origin, noisedDirection, distance, damage, magicBallTexture, Array.Empty<Texture>(), amountOfBounces: 12, timeout: 120, triggersAreaDamage: false);
                activeLevel.Bullets.Add(bullet);
            }
        }

        /// <summary>
        /// Randomly create some noise.
        /// </summary>
        /// <param name="absoluteNoise">Max amount of noise.</param>
        private Vector3 GenerateNoise(float absoluteNoise)
        {
            // A new Random is created on each call. NextSingle returns a value in [0, 1).
            Random rnd = new Random();
            // This maps [0, 1) onto [-n, n). For example, with n = 0.0125 a draw of 0.8 gives 0.8
            // × 0.025 − 0.0125 = 0.0075. The three axes are drawn independently, so the offset
            // fills a cube rather than a sphere.
            float noiseX = (rnd.NextSingle() * (absoluteNoise * 2)) - absoluteNoise;
            float noiseY = (rnd.NextSingle() * (absoluteNoise * 2)) - absoluteNoise;
            float noiseZ = (rnd.NextSingle() * (absoluteNoise * 2)) - absoluteNoise;

            return new Vector3(noiseX, noiseY, noiseZ);
        }

        /// <summary>
        /// Get the directions of a shotgun.
        /// </summary>
        /// <param name="direction">Original direction.</param>
        private Vector3[] GetShotGunDirections(Vector3 direction, float angleDegrees)
        {
            // The nine slots hold the centre, two tilted aims, two turned aims and four diagonals,
            // forming a 3×3 pattern.
            var outputVectors = new Vector3[9];

            //Convert degrees to radians.
            var angleRadians = (float)(Math.PI / 180) * angleDegrees;

            // Slot 0 keeps the exact aim. With angleDegrees = 5, each offset rotates by about
            // 0.0873 radians.
            outputVectors[0] = direction;
            outputVectors[1] = RotateUpDown(direction, angle: angleRadians);
            outputVectors[2] = RotateUpDown(direction, angle: -angleRadians);

            outputVectors[3] = RotateLeftRight(direction, angle: angleRadians);
            outputVectors[4] = RotateLeftRight(direction, angle: -angleRadians);

            // Each diagonal applies the tilt first and then the turn about Z, in all four sign
            // combinations.
            outputVectors[5] = RotateLeftRight(RotateUpDown(direction, angle: angleRadians), angle: angleRadians);
            outputVectors[6] = RotateLeftRight(RotateUpDown(direction, angle: angleRadians), angle: -angleRadians);

            outputVectors[7] = RotateLeftRight(RotateUpDown(direction, angle: -angleRadians), angle: angleRadians);
            outputVectors[8] = RotateLeftRight(RotateUpDown(direction, angle: -angleRadians), angle: -angleRadians);
            return outputVectors;
        }

        /// <summary>
        /// Rotate a direction vector up or down.
        /// </summary>
        /// <param name="original">Vector we wish to rotate.</param>
        /// <param name="angle">Angle in radians.</param>
        private Vector3 RotateUpDown(Vector3 original, float angle)
        {
            // The axis is the cross product of the aim and the Z axis, so it is perpendicular to
            // both, and the rotation moves the aim toward or away from Z. The aim must not be
            // parallel to Z, because the cross product would then be zero.
            Quaternion quaternion = Quaternion.CreateFromAxisAngle(Vector3.Normalize(Vector3.Cross(original, Vector3.UnitZ)), angle);
            return Vector3.Transform(original, quaternion);
        }

        /// <summary>
        /// Rotate a direction vector left or right.
        /// </summary>
        /// <param name="original">Vector we wish to rotate.</param>
        /// <param name="angle">Angle in radians.</param>
        private Vector3 RotateLeftRight(Vector3 original, float angle)
        {
            // A rotation about the Z axis turns the heading and leaves the aim's Z component
            // unchanged.
            Quaternion quaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, angle);
            return Vector3.Transform(original, quaternion);
        }
    }
}
