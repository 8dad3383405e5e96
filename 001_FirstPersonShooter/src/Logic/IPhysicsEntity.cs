/*
 * Physics entities expose position and force, plus a collision Cube for any given point.
 */
using System.Numerics;

using FirstPersonShooter.Models;

namespace FirstPersonShooter.Logic
{
	public interface IPhysicsEntity
	{
		Vector3 Position { get; set; }
		Vector3 Force { get; set; }

		Cube GetCollisionCubeAtPosition(Vector3 point);
	}
}
