/*
 * Holds a player's weapons keyed by inventory slot, ammo stocks keyed by ammo type key, and three
 * door-key flags, and answers the queries game code makes about them. Weapons and ammo types are
 * registered once, and later adds for an occupied slot or a known type are ignored. After that,
 * ammo amounts change only through AddAmmo, which clamps to each type's maximum. Weapon cycling
 * runs over the sorted list of occupied slots and wraps around at either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstPersonShooter.Models
{
    public class Inventory
    {
        /// <summary>
        /// Keyed by Weapon.InventorySlot, so each slot holds at most one weapon; lookups by
        /// Weapon.Key have to scan the values instead.
        /// </summary>
        public IDictionary<int, Weapon> Weapons { get; private set; }
        public IDictionary<int, AmmoType> AmmoBag { get; private set; }

        public bool HasBlueKey { get; set; }
        public bool HasRedKey { get; set; }
        public bool HasGreenKey { get; set; }

        public Inventory()
        {
            Weapons = new Dictionary<int, Weapon>();
            AmmoBag = new Dictionary<int, AmmoType>();

            HasBlueKey = false;
            HasGreenKey = false;
            HasRedKey = false;
        }

        public void AddWeapon(Weapon weapon)
        {
            // A weapon for an occupied slot is dropped and the weapon already there is kept.
            if (!Weapons.ContainsKey(weapon.InventorySlot))
            {
                Weapons.Add(weapon.InventorySlot, weapon);
            }
        }

        public void AddAmmoType(AmmoType ammoType, int amount)
        {
            // A type that is already present keeps its current amount, and the amount passed in is
            // ignored.
            if (!AmmoBag.ContainsKey(ammoType.Key))
            {
                AmmoBag.Add(ammoType.Key, ammoType);
                // Setting Amount through the indexer compiles only because AmmoType is a reference
                // type, so this writes to the caller's own instance, which the bag now shares.
                AmmoBag[ammoType.Key].Amount = amount;
            }
        }

        public bool IsAmmoAtMax(int ammoTypeKey)
        {
            if (AmmoBag.ContainsKey(ammoTypeKey))
            {
                var ammo = AmmoBag[ammoTypeKey];
                if (ammo.Amount == ammo.MaxAmount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds then clamps: with Amount 45, MaxAmount 50 and amount 10, Amount becomes 55 and then
        /// 50. Ammo for a key never registered through AddAmmoType is discarded.
        /// </summary>
        public void AddAmmo(int ammoTypeKey, int amount)
        {
            if(AmmoBag.ContainsKey(ammoTypeKey))
            {
                var ammo = AmmoBag[ammoTypeKey];
                ammo.Amount += amount;
                if (ammo.Amount > ammo.MaxAmount)
                {
                    ammo.Amount = ammo.MaxAmount;
                }
            }
        }

        public int GetAmmo(int ammoTypeKey)
        {
            // Unknown ammo types read as zero rather than throwing.
            if (!AmmoBag.ContainsKey(ammoTypeKey)) { return 0; }

            return AmmoBag[ammoTypeKey].Amount;
        }

        public Weapon GetWeaponByKey(int weaponKey)
        {
            // Scans linearly because the dictionary is keyed by slot, not by weapon key; returns
            // null when nothing matches.
            foreach(var weapon in Weapons.Values) { 
                if(weapon.Key == weaponKey)
                {
                    return weapon;
                }
            }

            return null;
        }

        public bool HasWeaponInSlot(int slot)
        {
            return Weapons.ContainsKey(slot);
        }

        /// <summary>
        /// Counts weapons plus keys held; ammo does not add to the total.
        /// </summary>
        public int GetInventoryCount()
        {
            var result = 0;

            result += GetWeaponCount();
            result += GetKeyCount();

            return result;
        }

        public int GetWeaponCount()
        {
            return Weapons.Count;
        }

        public int GetKeyCount()
        {
            var result = 0;
            if (HasBlueKey) result++;
            if (HasGreenKey) result++;
            if (HasRedKey) result++;
            return result;
        }

        public bool HasKeys()
        {
            return HasBlueKey || HasRedKey || HasGreenKey;
        }

        /// <summary>
        /// Returns the smallest occupied slot above currentSlot, wraps to the lowest slot when none
        /// is higher, and returns -1 when there are no weapons. With slots {1,3,5}, currentSlot 2
        /// gives 3 and currentSlot 5 gives 1.
        /// </summary>
        public int GetNextWeapon(int currentSlot)
        {
            var slots = Weapons.Keys.ToList();
            if (slots.Count  == 0) { return -1; }
            slots.Sort();

            var slot = slots[0];
            foreach (var slotI in slots)
            {
                if (slotI > currentSlot)
                {
                    slot = slotI;
                    break;
                }
            }

            return slot;
        }

        /// <summary>
        /// The loop keeps overwriting without breaking, so the largest slot below currentSlot wins,
        /// and with none lower it wraps to the highest slot. With slots {1,3,5}, currentSlot 4
        /// gives 3 and currentSlot 1 gives 5.
        /// </summary>
        public int GetPreviousWeapon(int currentSlot)
        {
            var slots = Weapons.Keys.ToList();
            if (slots.Count == 0) { return -1; }
            slots.Sort();

            var slot = slots[slots.Count - 1];
            foreach(var slotI in slots)
            {
                if (slotI < currentSlot)
                {
                    slot = slotI;
                }
            }

            return slot;
        }
    }
}
