/*
 * Pairs an ammo type key with an amount of that ammo.
 */
namespace FirstPersonShooter.Models.Save
{
    public class AmmoBagAmount
    {
        public int AmmoTypeKey { get; set; }
        public int Amount { get; set; }

        public AmmoBagAmount()
        {
        }
    }
}
