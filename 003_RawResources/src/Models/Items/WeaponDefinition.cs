/*
 * WeaponDefinition is a plain settable record of a weapon's figures. It points to other
 * definitions only by integer keys (texture, sound, ammunition type and crosshair). Its
 * constructor gives every property a neutral default, and ToString shows the Name.
 */
namespace RawResources.Models.Items;

/// <summary>
/// A weapon: its clip, textures, sound, firing figures and the ammunition type it fires.
/// </summary>
public class WeaponDefinition
{
    public int Key { get; set; }
    public string Name { get; set; }
    public int AmmoPerClip { get; set; }
    /// <summary>
    /// TextureKey, SoundKey, AmmoTypeKey and CrosshairTextureKey hold only integer keys, and this
    /// class never looks them up; they default to 0, not to the -1 used for Key.
    /// </summary>
    public int TextureKey { get; set; }
    public int InventorySlot { get; set; }
    public bool SemiAutomatic { get; set; }
    public bool UnlimitedAmmo { get; set; }
    public float FireRecoil { get; set; }
    public int TimeBetweenFire { get; set; }
    public int SoundKey { get; set; }
    public float MuzzleFlashOffsetX { get; set; }
    public float MuzzleFlashOffsetY { get; set; }
    public bool HasMuzzleFlash { get; set; }
    public int AmmoTypeKey { get; set; }
    public int Damage { get; set; }
    public int CrosshairTextureKey { get; set; }

    public WeaponDefinition()
    {
        // Key -1 means not yet stored.
        Key = -1;
        // Starting empty rather than null lets ToString return a string for a new definition.
        Name = string.Empty;
        AmmoPerClip = 0;
        TextureKey = 0;
        InventorySlot = 0;
        SemiAutomatic = false;
        UnlimitedAmmo = false;
        FireRecoil = 0;
        TimeBetweenFire = 0;
        SoundKey = 0;
        MuzzleFlashOffsetX = 0;
        MuzzleFlashOffsetY = 0;
        HasMuzzleFlash = false;
        AmmoTypeKey = 0;
        Damage = 0;
        CrosshairTextureKey = 0;
    }
    /// <summary>
    /// Anything that shows the object as text shows its Name, so two weapons with the same name
    /// look alike.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
