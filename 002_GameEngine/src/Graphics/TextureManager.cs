/*
 * Loads the image files named in graphic definitions and uploads each through
 * GraphicsDevice.CreateTextureHandle. It indexes the resulting textures by numeric key and by file
 * name. Animations are named by convention: a file ending in "-1.png" is the first frame, and
 * later frames replace the 1 with 2, 3 or 4. The graphics device must be initialized before Load,
 * otherwise nothing is loaded.
 */
using RawResources.Models.Resources;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Memory;
using SixLabors.ImageSharp.PixelFormats;

namespace GameEngine.Graphics
{
	public class TextureManager
	{
		private readonly string executingPath;
		private readonly GraphicsDevice graphicsDevice;
		private IDictionary<int, Texture> texturesByKey;
		private IDictionary<string, Texture> texturesByName;
		private IDictionary<int, string> keyToName;

		public TextureManager(GraphicsDevice graphicsDevice, string executingPath)
		{
			this.executingPath = executingPath;
			this.graphicsDevice = graphicsDevice;

			this.texturesByKey = new Dictionary<int, Texture>();
			this.texturesByName = new Dictionary<string, Texture>();
			this.keyToName = new Dictionary<int, string>();
		}

		/// <summary>
		/// Images are read from Content under the executing path, and only their first frame is
		/// used. A second definition with the same key or file name throws, because Dictionary.Add
		/// rejects duplicates.
		/// </summary>
		public void Load(IEnumerable<GraphicDefinition> definitions)
		{
			if (this.graphicsDevice.GLContext is null) { return; }

			foreach (GraphicDefinition definition in definitions)
			{
				using Image<Rgba32> image = Image.Load<Rgba32>(this.executingPath + $"Content{Path.DirectorySeparatorChar}{definition.Filename}");
				bool hasAlpha;
				byte[] bytes = ConvertRGBABufferToByteArray(image.Frames[0], out hasAlpha);

				//Send texture to graphics device
				uint handle = this.graphicsDevice.CreateTextureHandle(bytes, image.Width, image.Height);

				Texture texture = new Texture(definition.Key, image.Width, image.Height, bytes, handle, hasAlpha);
				this.texturesByKey.Add(definition.Key, texture);
				this.texturesByName.Add(definition.Filename, texture);
				this.keyToName.Add(definition.Key, definition.Filename);
			}
		}

		/// <summary>
		/// True only when the key is known and its file name ends in "-1.png"; later frames such as
		/// "-2.png" count as not animated.
		/// </summary>
		public bool IsAnimatedTexture(int key)
		{
			if (!this.keyToName.ContainsKey(key)) { return false; }

			string name = this.keyToName[key];
			string ending = "-1.png";
			return name.EndsWith(ending);
		}

		public Texture? GetTextureByKey(int key)
		{
			if (!this.texturesByKey.ContainsKey(key)) { return null; }

			return this.texturesByKey[key];
		}

		public Texture? GetTextureByName(string name)
		{
			if (!this.texturesByName.ContainsKey(name)) { return null; }

			return this.texturesByName[name];
		}

		/// <summary>
		/// An animated key returns every frame found through its file name; otherwise the result is
		/// a one-element array, or an empty one for an unknown key.
		/// </summary>
		public Texture[] GetTexturesByKey(int key)
		{
			if (!IsAnimatedTexture(key))
			{
				Texture? texture = GetTextureByKey(key);
				if (texture is null) { return new Texture[0]; }

				return new Texture[] { texture };
			}
			else
			{
				if (!this.keyToName.ContainsKey(key)) { return new Texture[0]; }

				string name = this.keyToName[key];

				return GetTexturesByName(name);
			}
		}

		public Texture[] GetTexturesByName(string name)
		{
			string ending = "-1.png";
			if (name.EndsWith(ending))
			{
				// The +1 keeps the dash: "walk-1.png" (10 characters, ending 6) gives "walk-". The
				// loop then tries "walk-1.png" to "walk-4.png" and stops at the first gap, so
				// frames 1, 2 and 4 yield two textures.
				string baseName = name.Substring(0, (name.Length - ending.Length) + 1);
				int numFoundTextures = 0;
				int maxNumTextures = 4;
				Texture[] foundTextures = new Texture[maxNumTextures];

				for (int i = 1; i <= maxNumTextures; i++)
				{
					Texture? foundTexture = GetTextureByName(baseName + i + ".png");
					if (foundTexture is null) { break; }

					foundTextures[i - 1] = foundTexture;
					numFoundTextures = i;
				}

				Texture[] results = new Texture[numFoundTextures];
				for (int i = 0; i < numFoundTextures; i++)
				{
					results[i] = foundTextures[i];
				}

				return results;
			}
			else
			{
				Texture? texture = GetTextureByName(name);
				if (texture is null) { return new Texture[0]; }

				return new Texture[] { texture };
			}
		}

		//Converts pixel buffers or images to byte array so we can pass to OpenGL context later
		private byte[] ConvertRGBABufferToByteArray(ImageFrame<Rgba32> imageFrame, out bool hasAlpha)
		{
			// Fills row by row, four bytes per pixel in R, G, B, A order: in a 2x1 image the pixel
			// at x=1 fills bytes 4 to 7. hasAlpha turns true if any alpha is below 255.
			byte[] bytes = new byte[imageFrame.Width * imageFrame.Height * 4];
			hasAlpha = false;

			Buffer2D<Rgba32> buffer = imageFrame.PixelBuffer;
			int currByteIndex = 0;

			for (int y = 0; y < imageFrame.Height; y++)
			{
				for (int x = 0; x < imageFrame.Width; x++)
				{
					bytes[currByteIndex] = buffer[x, y].R;
					currByteIndex++;
					bytes[currByteIndex] = buffer[x, y].G;
					currByteIndex++;
					bytes[currByteIndex] = buffer[x, y].B;
					currByteIndex++;
					bytes[currByteIndex] = buffer[x, y].A;
					currByteIndex++;

					if (buffer[x, y].A < 255)
					{
						hasAlpha = true;
					}
				}
			}

			return bytes;
		}
	}
}
