/*
 * Lets an object report the Cube used for its collision checks.
 */
using FirstPersonShooter.Models;

namespace FirstPersonShooter.Logic
{
	public interface ICollisionObject
	{
		Cube GetCollisionCube();
	}
}
