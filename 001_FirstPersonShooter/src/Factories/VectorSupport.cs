/*
 * Static helpers that return a component-wise copy of a Vector3 or Vector4. The private
 * constructor prevents instances.
 */
using System.Numerics;

namespace FirstPersonShooter.Factories
{
	public class VectorSupport
	{
		private VectorSupport()
		{ }

		public static Vector3 ConvertFromPositionDefinition(Vector3 raw)
		{
			return new Vector3(raw.X, raw.Y, raw.Z);
		}

		public static Vector4 ConvertFromPositionDefinition(Vector4 raw)
		{
			return new Vector4(raw.X, raw.Y, raw.Z, raw.W);
		}
	}
}
