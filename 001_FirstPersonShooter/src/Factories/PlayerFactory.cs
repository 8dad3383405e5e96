/*
 * Builds the starting Player from the single player definition stored at key 0. It sets health and
 * armour, gives one ammo entry for every ammo definition at its starting amount, and equips the
 * starting weapon. GetStartingLevel reads the same definition for the first map key.
 */
using FirstPersonShooter.Models;
using RawResources;

namespace FirstPersonShooter.Factories
{
    public class PlayerFactory
    {
        private readonly IRawContentManager rawContentManager;
        private readonly AmmoTypeFactory ammoTypeFactory;
        private readonly WeaponFactory weaponFactory;

        public PlayerFactory(IRawContentManager rawContentManager,
            AmmoTypeFactory ammoTypeFactory,
            WeaponFactory weaponFactory)
        {
            this.rawContentManager = rawContentManager;
            this.ammoTypeFactory = ammoTypeFactory;
            this.weaponFactory = weaponFactory;
        }

        public Player? GetPlayer()
        {
            RawResources.Models.PlayerDefinition? playerDefinition = rawContentManager.PlayerRepository.GetContent(0);
            if (playerDefinition == null)
            {
                return null;
            }

            Player player = new Player();

            player.HealthStats.SetAll(
                playerDefinition.StartHealth,
                playerDefinition.MaxHealth,
                playerDefinition.StartArmor,
                playerDefinition.MaxArmor);

            // Ammo definitions that the ammo factory cannot turn into an AmmoType are skipped; the
            // rest are added with their own starting amounts.
            foreach (RawResources.Models.Items.AmmoTypeDefinition ammoTypeDefinition in rawContentManager.AmmoTypeRepository.GetAllContent())
            {
                AmmoType? ammoType = ammoTypeFactory.GetAmmoType(ammoTypeDefinition.Key);
                if (ammoType != null)
                {
                    player.Inventory.AddAmmoType(ammoType, ammoTypeDefinition.StartingAmount);
                }
            }

            // A starting weapon that cannot be built leaves the inventory without it and
            // ActiveWeapon unassigned.
            Weapon? startingWeapon = weaponFactory.GetWeapon(playerDefinition.StartWeaponKey);
            if (startingWeapon != null)
            {
                player.Inventory.AddWeapon(startingWeapon);
                player.ActiveWeapon = startingWeapon;
            }

            return player;
        }

        public int GetStartingLevel()
        {
            RawResources.Models.PlayerDefinition? playerDefinition = rawContentManager.PlayerRepository.GetContent(0);
            if (playerDefinition == null)
            {
                // -1 signals that no player definition exists.
                return -1;
            }

            return playerDefinition.StartMapKey;
        }
    }
}
