/*
 * Pickup kinds; members number from 0 in declaration order.
 */
namespace RawResources.Models.Items;

public enum PickupTypes
{
    Health,
    Armor,
    Ammo,
    Weapon,
    RedKey,
    BlueKey,
    GreenKey
}
