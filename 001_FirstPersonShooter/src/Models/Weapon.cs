/*
 * Models one held weapon as a state machine over Idle, Moving, Reloading, Shooting and
 * SemiShootDone, advanced by Update from each call's input. Shoot and Reload read the player from
 * GameState. Firing passes the player's shooting origin and direction to the bullet launcher and
 * spends one round, while reloading moves ammo from the player's inventory into CurrentAmmo.
 * TicksInState counts updates in the current state and SwayTicks counts walking updates. The
 * offset methods turn these counters into sine-shaped sway, reload dip and recoil, which the
 * draw-rect methods add to fixed rectangles. Fixed stats are copied from the WeaponDefinition at
 * construction.
 */
using FirstPersonShooter.Factories;
using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Input;
using RawResources.Models.Items;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    public class Weapon
    {
        private readonly AudioDevice audioDevice;
        /// <summary>
        /// Updates spent in the current state; reset on each transition and read by the recoil,
        /// reload-offset and muzzle-flash methods.
        /// </summary>
        private int TicksInState;
        /// <summary>
        /// Updates spent walking: it only grows in Moving and is reset on entering Moving, so the
        /// sway offset holds its last value while Idle.
        /// </summary>
        private int SwayTicks;

        public int Key { get; private set; }
        public string Name { get; private set; }
        public int AmmoPerClip { get; private set; }
        public int InventorySlot { get; private set; }
        public bool SemiAutomatic { get; private set; }
        public bool UnlimitedAmmo { get; private set; }
        public float FireRecoil { get; private set; }
        public int TimeBetweenFire { get; private set; }
        public int Damage { get; private set; }
        public Texture Texture { get; private set; }
        public Sound? ShotSound {get; private set; }
        public Sound? ReloadSound { get; private set; }
        public int AmmoTypeKey { get; private set; }

        public Texture CrosshairTexture { get; private set; }

        public Texture MuzzleFlashTexture { get; private set; }
        public bool HasMuzzleFlash { get; private set; }
        public Vector2 MuzzleFlashOffset { get; private set; }

        public WeaponStates WeaponState { get; set; }

        public int CurrentAmmo { get; set; }

        public Weapon(
            AudioDevice audioDevice,
            WeaponDefinition definition,
            Texture texture,
            Texture muzzleFlashTexture,
            Texture crosshairTexture,
            Sound? shotSound,
            Sound? reloadSound)
        {
            this.Key = definition.Key;
            this.Name = definition.Name;
            this.AmmoPerClip = definition.AmmoPerClip;
            this.InventorySlot = definition.InventorySlot;
            this.FireRecoil = definition.FireRecoil;
            this.TimeBetweenFire = definition.TimeBetweenFire;
            this.SemiAutomatic = definition.SemiAutomatic;
            this.UnlimitedAmmo = definition.UnlimitedAmmo;
            this.AmmoTypeKey = definition.AmmoTypeKey;
            this.Damage = definition.Damage;
            this.CrosshairTexture = crosshairTexture;
            this.MuzzleFlashTexture = muzzleFlashTexture;
            this.HasMuzzleFlash = definition.HasMuzzleFlash;
            this.MuzzleFlashOffset = new Vector2(definition.MuzzleFlashOffsetX, definition.MuzzleFlashOffsetY);

            this.audioDevice = audioDevice;
            this.Texture = texture;
            this.ShotSound = shotSound;
            this.ReloadSound = reloadSound;
            this.WeaponState = WeaponStates.Idle;
            // Starts empty, so Shoot does nothing until CurrentAmmo is raised, unless
            // UnlimitedAmmo is set.
            this.CurrentAmmo = 0;
            this.TicksInState = 0;
            this.SwayTicks = 0;
        }

        public void Update(GameState gameState, InputState inputState)
        {
            if(this.WeaponState == WeaponStates.Idle)
            {
                // In Idle, movement wins over reload and shoot: pressing Up and Shoot together
                // first switches to Moving, and the shot fires on the next update from Moving.
                if(inputState.Up || inputState.Down)
                {
                    this.WeaponState = WeaponStates.Moving;
                    this.TicksInState = 0;
                    this.SwayTicks = 0;
                } else if (inputState.Reload)
                {
                    Reload(gameState);
                } else if (inputState.Shoot)
                {
                    Shoot(gameState);
                } else
                {
                    this.TicksInState++;
                }
            } else if(this.WeaponState == WeaponStates.Moving)
            {

                // In Moving the priority flips: reload first, then shoot, then keep walking, else
                // back to Idle.
                if (inputState.Reload)
                {
                    Reload(gameState);
                }
                else if (inputState.Shoot)
                {
                    Shoot(gameState);
                }
                else if(inputState.Up || inputState.Down)
                {
                    this.SwayTicks++;
                    this.TicksInState++;
                } else
                {
                    this.WeaponState = WeaponStates.Idle;
                    this.TicksInState = 0;
                }
            } else if(this.WeaponState == WeaponStates.Reloading)
            {
                // A reload lasts 30 updates for every weapon; GetReloadOffset's π/30 step matches
                // this length.
                this.TicksInState++;

                if(this.TicksInState >= 30)
                {
                    this.WeaponState = WeaponStates.Idle;
                    this.TicksInState = 0;
                }
            }
            else if (this.WeaponState == WeaponStates.Shooting)
            {
                this.TicksInState++;

                // Because the test is strict, the weapon stays in Shooting for TimeBetweenFire + 1
                // updates; with TimeBetweenFire 5 it leaves on the sixth.
                if (this.TicksInState > this.TimeBetweenFire)
                {
                    // Semi-automatic weapons then wait in SemiShootDone until Shoot is released,
                    // so holding the button fires once.
                    if (this.SemiAutomatic)
                    {
                        this.WeaponState = WeaponStates.SemiShootDone;
                    } else
                    {
                        this.WeaponState = WeaponStates.Idle;
                    }

                    this.TicksInState = 0;
                }
            }
            else if (this.WeaponState == WeaponStates.SemiShootDone && !inputState.Shoot)
            {
                this.WeaponState = WeaponStates.Idle;
                this.TicksInState = 0;
            }

            // Resets the counters before they can pass int.MaxValue (2,147,483,647).
            if (this.TicksInState > 2e9)
            {
                this.TicksInState = 0;
            }

            if (this.SwayTicks > 2e9)
            {
                this.SwayTicks = 0;
            }
        }

        private void Shoot(GameState gameState)
        {
            Player? player = gameState.Player;
            if (player == null)
            {
                return;
            }

            // Fires only with a loaded weapon or unlimited ammo; otherwise the state is left
            // unchanged.
            if (this.CurrentAmmo > 0 || this.UnlimitedAmmo)
            {
                this.WeaponState = WeaponStates.Shooting;
                this.TicksInState = 0;

                if (this.ShotSound != null)
                {
                    this.audioDevice.Play(this.ShotSound.Key);
                }

                // The ammo type supplies the ShootingType passed to the launcher.
                AmmoType ammoType = player.Inventory.AmmoBag[this.AmmoTypeKey];
                Vector3 origin = player.GetShootingOrigin();
                Vector3 direction = player.GetShootingDirection();

                gameState.BulletLauncher.ShootWeapon(player, ammoType.ShootingType, Damage, origin, direction);

                // Ammo is decremented after launching; unlimited weapons never spend any.
                if (!this.UnlimitedAmmo)
                {
                    this.CurrentAmmo--;
                }
            }
        }

        private void Reload(GameState gameState)
        {
            Player? player = gameState.Player;

            if (player != null)
            {
                int ammoAvailable = player.Inventory.GetAmmo(this.AmmoTypeKey);
                // Rounds needed to fill the clip.
                int clipDifference = this.AmmoPerClip - this.CurrentAmmo;
                // Only weapons without unlimited ammo reload.
                bool hasLimitedAmmo = !this.UnlimitedAmmo;

                // Needs spare ammo, a limited weapon and a clip that is not full; otherwise
                // nothing changes.
                if (ammoAvailable > 0 && hasLimitedAmmo && clipDifference > 0)
                {
                    this.WeaponState = WeaponStates.Reloading;
                    this.TicksInState = 0;

                    // Example: a 12-round clip holding 4 needs 8. With 20 spare it fills to 12 and
                    // takes 8; with 5 spare it reaches 9 and takes all 5.
                    if (ammoAvailable >= clipDifference)
                    {
                        this.CurrentAmmo = this.AmmoPerClip;
                        player.Inventory.AddAmmo(this.AmmoTypeKey, -1 * clipDifference);
                    }
                    else
                    {
                        this.CurrentAmmo += ammoAvailable;
                        player.Inventory.AddAmmo(this.AmmoTypeKey, -1 * ammoAvailable);
                    }

                    if (ReloadSound != null)
                    {
                        audioDevice.Play(ReloadSound.Key);
                    }
                }
            }
        }

        public Vector2 GetShootOffset()
        {
            if(this.WeaponState != WeaponStates.Shooting)
            {
                return new Vector2(0);
            }

            int ticks = this.TicksInState;
            float fireRecoil = this.FireRecoil;

            // Half a sine wave over TimeBetweenFire ticks: the offset is 0 at tick 0, reaches
            // FireRecoil halfway and returns to 0 at TimeBetweenFire.
            float resolution = (1.0f / this.TimeBetweenFire) * MathF.PI;

            float positionX = 0;
            float positionY = MathF.Sin(ticks * resolution) * fireRecoil;

            return new Vector2(positionX, positionY);
        }

        public Vector2 GetSway()
        {
            float swayScalarX = 0.06f;
            float swayScalarY = 0.02f;
            int ticks = this.SwayTicks;

            float resolutionX = 0.07f;
            float resolutionY = 0.1f;

            // X and Y use different rates, with periods of about 2π/0.07 ≈ 90 and 2π/0.1 ≈ 63
            // updates and amplitudes 0.06 and 0.02, so the sway traces a looping path rather than
            // a straight bob.
            float positionX = MathF.Sin(ticks * resolutionX) * swayScalarX;
            float positionY = -1 * MathF.Sin(ticks * resolutionY) * swayScalarY;

            return new Vector2(positionX, positionY);
        }
        public Vector2 GetReloadOffset()
        {
            if (this.WeaponState != WeaponStates.Reloading)
            {
                return new Vector2(0);
            }

            int ticks = this.TicksInState;

            // π/30 spreads half a sine over the 30-update reload: 0 at the start and end, lowest
            // at -0.75 on tick 15.
            float dy = MathF.PI / 30;
            float scalarY = 0.75f;

            float positionY = -1 * MathF.Sin(ticks * dy) * scalarY;

            return new Vector2(0, positionY);
        }

        public (Vector2 TopLeft, Vector2 BottomRight) GetDrawRect()
        {
            Vector2 sway = GetSway();
            Vector2 reloadDisplacement = GetReloadOffset();
            Vector2 shootDisplacement = GetShootOffset();

            // The base rectangle spans x from -1 to 1 and y from -0.25 to -1.15; all three offsets
            // are added to both corners, so the whole sprite moves together.
            float x1 =  -1 + sway.X + reloadDisplacement.X + shootDisplacement.X;
            float x2 = 1 + sway.X + reloadDisplacement.X + shootDisplacement.X;

            float y1 = -0.25f + sway.Y + reloadDisplacement.Y + shootDisplacement.Y;
            float y2 = -1.15f + sway.Y + reloadDisplacement.Y + shootDisplacement.Y;

            Vector2 topLeft = new Vector2(x1, y1);
            Vector2 bottomRight = new Vector2(x2, y2);

            return (topLeft, bottomRight);
        }

        public (Vector2 TopLeft, Vector2 BottomRight) GetMuzzleFlashDrawRect()
        {
            Vector2 sway = GetSway();
            Vector2 reloadDisplacement = GetReloadOffset();
            Vector2 shootDisplacement = GetShootOffset();

            
            // A 0.1 by 0.1 square at MuzzleFlashOffset, shifted by the same offsets as the weapon
            // so it tracks the sprite.
            float x1 = 0 + sway.X + reloadDisplacement.X + shootDisplacement.X + this.MuzzleFlashOffset.X;
            float x2 = 0.1f + sway.X + reloadDisplacement.X + shootDisplacement.X + this.MuzzleFlashOffset.X;

            float y1 = 0 + sway.Y + reloadDisplacement.Y + shootDisplacement.Y + this.MuzzleFlashOffset.Y;
            float y2 = 0.1f + sway.Y + reloadDisplacement.Y + shootDisplacement.Y + this.MuzzleFlashOffset.Y;

            Vector2 topLeft = new Vector2(x1, y1);
            Vector2 bottomRight = new Vector2(x2, y2);

            return (topLeft, bottomRight);
        }

        public bool ShowMuzzleFlash()
        {
            if(WeaponState != WeaponStates.Shooting)
            {
                return false;
            }

            if (!this.HasMuzzleFlash)
            {
                return false;
            }

            // Visible for ticks 0 through min(3, TimeBetweenFire) of the shot; with
            // TimeBetweenFire 10 it shows at ticks 0 to 3.
            int displayTime = 3;
            if(this.TimeBetweenFire < displayTime)
            {
                displayTime = this.TimeBetweenFire;
            }

            return this.TicksInState <= displayTime;
        }
    }
}
