/*
 * Holds one loaded image, set only by the constructor: its definition key, pixel size, RGBA bytes,
 * GL texture handle and whether any pixel is translucent.
 */
namespace GameEngine.Graphics
{
	public class Texture
	{
		public Texture(int key, int width, int height, byte[] rgba, uint handle, bool hasAlpha)
		{
			Key = key;
			Width = width;
			Height = height;
			RGBA = rgba;
			Handle = handle;
			HasAlpha = hasAlpha;
		}

		public int Key { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public byte[] RGBA { get; private set; }

		public uint Handle { get; private set; }

		public bool HasAlpha { get; private set; }
	}
}
