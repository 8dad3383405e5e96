/*
 * Applies a pickup to the player and reports whether it was consumed, returning false when the
 * pickup would have no effect. Ammo is refused at its maximum, health at full health and armour at
 * full armour. Weapons, keys and unrecognized types always return true.
 */
using FirstPersonShooter.Factories;
using FirstPersonShooter.Models;

namespace FirstPersonShooter.Logic;

public class PickupCollector
{
    private readonly Player player;
    private readonly WeaponFactory weaponFactory;
    private readonly AmmoTypeFactory ammoTypeFactory;
    
    public PickupCollector(Player player, WeaponFactory weaponFactory, AmmoTypeFactory ammoTypeFactory)
    {
        this.player = player;
        this.weaponFactory = weaponFactory;
        this.ammoTypeFactory = ammoTypeFactory;
    }
    
    public bool Collect(Pickup pickup)
    {
        if (pickup.PickupType == RawResources.Models.Items.PickupTypes.Ammo)
        {
            // The ammo check is per ammo type, so one full type does not block pickups of another.
            bool isFull = player.Inventory.IsAmmoAtMax(pickup.AmmoTypeKey);
            if (isFull) return false;
            player.Inventory.AddAmmo(pickup.AmmoTypeKey, pickup.Amount);
        }
        else if (pickup.PickupType == RawResources.Models.Items.PickupTypes.Weapon)
        {
            // Returns true even if the weapon key does not resolve to a weapon.
            AddWeapon(pickup.WeaponKey);
        }
        else if (pickup.PickupType == RawResources.Models.Items.PickupTypes.Health)
        {
            // Exact equality, so health only slightly below maximum still accepts the whole
            // pickup; any cap is up to AddHealth.
            bool isHealthy = player.HealthStats.Health == player.HealthStats.MaxHealth;
            if (isHealthy) return false;
            player.HealthStats.AddHealth(pickup.Amount);
        }
        else if (pickup.PickupType == RawResources.Models.Items.PickupTypes.Armor)
        {
            bool isArmorFull = player.HealthStats.Armor == player.HealthStats.MaxArmor;
            if (isArmorFull) return false;
            player.HealthStats.AddArmor(pickup.Amount);
        }
        else if (pickup.PickupType == RawResources.Models.Items.PickupTypes.BlueKey)
        {
            player.Inventory.HasBlueKey = true;
        }
        else if (pickup.PickupType == RawResources.Models.Items.PickupTypes.GreenKey)
        {
            player.Inventory.HasGreenKey = true;
        }
        else if (pickup.PickupType == RawResources.Models.Items.PickupTypes.RedKey)
        {
            player.Inventory.HasRedKey = true;
        }

        return true;
    }

    private void AddWeapon(int weaponKey)
    {
        Weapon? weapon = weaponFactory.GetWeapon(weaponKey);
        if (weapon != null)
        {
            // Checked before AddWeapon, because afterwards the slot would always be occupied.
            bool doesSlotAlreadyHaveAWeapon = player.Inventory.HasWeaponInSlot(weapon.InventorySlot);
            player.Inventory.AddWeapon(weapon);

            // Only a weapon filling an empty slot is equipped automatically; one for an occupied
            // slot joins the inventory without switching.
            if (!doesSlotAlreadyHaveAWeapon)
            {
                player.ActiveWeapon = weapon;
            }
        }
    }
}
