/*
 * Weapon states: idle, moving, reloading, shooting and SemiShootDone.
 */
namespace FirstPersonShooter.Models
{
	public enum WeaponStates
	{
		Idle, 
		Moving,
		Reloading,
		Shooting,
		SemiShootDone,
	}
}
