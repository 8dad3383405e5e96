/*
 * Assembles a Weapon from a weapon definition. It resolves the weapon and crosshair textures and
 * the firing sound by key, and the muzzle flash and reload sound by fixed names. It returns null
 * only when the definition is missing.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using GameEngine.Graphics;
using RawResources;

namespace FirstPersonShooter.Factories
{
    public class WeaponFactory
    {
        private readonly AudioDevice audioDevice;
        private readonly IRawContentManager rawContentManager;
        private readonly TextureManager textureManager;
        private readonly SoundManager soundManager;

        public WeaponFactory(AudioDevice audioDevice,
            IRawContentManager rawContentManager,
            TextureManager textureManager,
            SoundManager soundManager)
        {
            this.audioDevice = audioDevice;
            this.rawContentManager = rawContentManager;
            this.textureManager = textureManager;
            this.soundManager = soundManager;
        }

        public Weapon? GetWeapon(int key)
        {
            RawResources.Models.Items.WeaponDefinition? weaponDefinition = rawContentManager.WeaponRepository.GetContent(key);
            // The weapon texture lookup runs before the null check but only when a definition
            // exists. Any missing texture or sound is passed on as null.
            Texture? weaponTexture = null;
            if (weaponDefinition != null)
            {
                weaponTexture = textureManager.GetTextureByKey(weaponDefinition.TextureKey);
            }

            Texture? crosshairTexture = null;
            Texture? muzzleFlashTexture = null;
            Sound? primaryEffectSound = null;
            Sound? reloadSound = null;

            if (weaponDefinition == null)
            {
                return null;
            }

            crosshairTexture = textureManager.GetTextureByKey(weaponDefinition.CrosshairTextureKey);

            // Every weapon uses the same muzzle flash image and reload sound, looked up by name.
            muzzleFlashTexture = textureManager.GetTextureByName("graphics/weapons/muzzleflash.png");
            primaryEffectSound = soundManager.GetSoundByKey(weaponDefinition.SoundKey);

            reloadSound = soundManager.GetSoundByName("sounds/Gun-Reload.wav");

            Weapon weapon = new Weapon(
                audioDevice,
                weaponDefinition,
                weaponTexture,
                muzzleFlashTexture,
                crosshairTexture,
                primaryEffectSound,
                reloadSound);

            // New weapons start with a full clip: CurrentAmmo is set to the weapon's AmmoPerClip.
            weapon.CurrentAmmo = weapon.AmmoPerClip;

            return weapon;
        }
    }
}
