/*
 * Enumerates the decal kinds: a bullet hole and a body hit.
 */
using GameEngine.Graphics.Models;


using System.Numerics;

using FirstPersonShooter.Models;

namespace FirstPersonShooter.Factories
{
	public enum DecalTypes
	{
		BulletHole,
		BodyHit
	}
}
