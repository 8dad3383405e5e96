using RawResources.Models.Items;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// An ammunition type held by the player; Amount is the reserve kept in the Inventory.
    /// </summary>
    public class AmmoType
    {
        public int Key { get; private set; }
        public int Amount { get; set; }
        public int MaxAmount { get; private set; }
        public ShootingTypes ShootingType { get; private set; }

        public AmmoType(AmmoTypeDefinition definition)
        {
            Key = definition.Key;
            Amount = definition.StartingAmount;
            MaxAmount = definition.MaxAmount;
            ShootingType = definition.ShootingType;
        }
    }
}
