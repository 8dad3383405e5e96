/*
 * Holds the player's starting map, weapon, health and armor along with their caps; a new instance
 * starts at 100 of 100 health and 0 of 100 armor, with map and weapon keys of -1.
 */
namespace RawResources.Models;

public class PlayerDefinition
{
    public PlayerDefinition()
    {
        Key = 0;
        StartMapKey = -1;
        StartWeaponKey = -1;
        StartHealth = 100;
        MaxHealth = 100;
        StartArmor = 0;
        MaxArmor = 100;
    }
    public int Key { get; set; }
    public int StartMapKey { get; set; }
    public int StartWeaponKey { get; set; }
    public int StartHealth { get; set; }
    public int MaxHealth { get; set; }
    public int StartArmor { get; set; }
    public int MaxArmor { get; set; }

}
