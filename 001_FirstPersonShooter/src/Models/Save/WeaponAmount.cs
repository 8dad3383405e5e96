/*
 * Pairs a weapon key with the ammo currently loaded in it.
 */
namespace FirstPersonShooter.Models.Save
{
    public class WeaponAmount
    {
        public int WeaponKey { get; set; }
        public int CurrentAmmo { get; set; }

        public WeaponAmount()
        {
        }
    }
}
