/*
 * Kinds of visual effect: explosion, fire, poof and chemical explosion.
 */
namespace FirstPersonShooter.Models
{
	public enum EffectType
	{
		Explosion,
		Fire,
		Poof,
		ChemicalExplosion,
	}
}
