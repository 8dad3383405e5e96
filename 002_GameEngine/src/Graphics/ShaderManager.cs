/*
 * Compiles every shader file in the Graphics/Shaders folder under the executing path, choosing the
 * stage by extension. It keeps each file's source and GL shader id, keyed by file name;
 * GraphicsDevice looks up default.vert and default.frag.
 */
using Silk.NET.OpenGL;

namespace GameEngine.Graphics
{
	public class ShaderManager
	{
		private readonly string executingPath;
		private IDictionary<string, string> shaderSources;
		private IDictionary<string, uint> shaderIDs;

		public ShaderManager(string executingPath)
		{
			this.executingPath = executingPath;
			this.shaderSources = new Dictionary<string, string>();
			this.shaderIDs = new Dictionary<string, uint>();
		}

		/// <summary>
		/// The path is concatenated directly, so "/app/" gives "/app/Graphics/Shaders". Compile
		/// errors are printed, not thrown, and the shader is still stored. A second Load throws,
		/// because Dictionary.Add rejects an existing key.
		/// </summary>
		public void Load(GL gl)
		{
			DirectoryInfo shaderDirectory = new DirectoryInfo(this.executingPath + "Graphics" + Path.DirectorySeparatorChar + "Shaders");

			foreach (FileInfo file in shaderDirectory.GetFiles())
			{
				string filename = file.Name;
				string extension = file.Extension;
				string shaderSource = File.ReadAllText(file.FullName);

				this.shaderSources.Add(filename, shaderSource);

				uint shaderId = 0;

				if (extension == ".frag") shaderId = gl.CreateShader(ShaderType.FragmentShader);
				else if (extension == ".vert") shaderId = gl.CreateShader(ShaderType.VertexShader);

				gl.ShaderSource(shaderId, shaderSource);
				gl.CompileShader(shaderId);

				string infoLog = gl.GetShaderInfoLog(shaderId);
				if (!string.IsNullOrWhiteSpace(infoLog))
				{
					Console.WriteLine($"Error compiling {extension} shader {infoLog}");
				}

				this.shaderIDs.Add(filename, shaderId);
			}
		}

		public string GetShaderSource(string name)
		{
			if (this.shaderSources.ContainsKey(name))
			{
				return this.shaderSources[name];
			}

			return "";
		}

		public uint GetShaderID(string name)
		{
			if (this.shaderIDs.ContainsKey(name))
			{
				return this.shaderIDs[name];
			}

			return 0;
		}
	}
}
