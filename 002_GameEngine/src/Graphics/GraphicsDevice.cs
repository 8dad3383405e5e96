/*
 * Wraps the OpenGL context of a Silk.NET window and draws textured, optionally lit quads with a
 * single shader program. Init must run first. It takes the context, sets depth and blend state,
 * and compiles shaders through ShaderManager. It then links the program and, through
 * SetShaderProgram, caches every uniform and attribute location and creates the shared vertex
 * array and three vertex buffers. Each draw method fills the same uniforms, re-uploads position,
 * color and texture-coordinate data into those three buffers, and draws six vertices per quad.
 * Dispose deletes the tracked texture handles along with the buffers, vertex array and program.
 */
using GameEngine.Graphics.Models;
using Silk.NET.Maths;
using Silk.NET.OpenGL;
using Silk.NET.Windowing;
using System.Numerics;

namespace GameEngine.Graphics
{
	public class GraphicsDevice : IDisposable
	{
		/// <summary>
		/// Null until Init runs; every public method returns early while it is null, so calls made
		/// before Init do nothing.
		/// </summary>
		public GL? GLContext { get; private set; }

		/// <summary>
		/// Window size captured in Init and fed to the projection matrices; FlipWindowMode changes
		/// only the viewport, so this and ScreenHeight keep their Init values.
		/// </summary>
		public int ScreenWidth { get; private set; }

		public int ScreenHeight { get; private set; }

		private ShaderManager? shaderManager;
		private readonly IList<uint> textureHandles;
		/// <summary>
		/// Starts false, so the first FlipWindowMode call switches to fullscreen.
		/// </summary>
		private bool fullScreen;

		/// <summary>
		/// Cap on lights sent per draw and the number of lights[i] slots looked up; a quad with 20
		/// lights has only its first 16 sent.
		/// </summary>
		private readonly int maxLights = 16;

		private IWindow? window;
		private uint shader;
		private uint vao;

		private readonly string executingPath;
		/// <summary>
		/// Framebuffer size recorded in Init and used to restore the viewport when leaving
		/// fullscreen; the viewport is measured in framebuffer pixels, which can differ from window
		/// units on scaled displays.
		/// </summary>
		private int originalWindowWidth;
		private int originalWindowHeight;

		/// <summary>
		/// Uniform locations in the linked program, filled by SetShaderProgram; a name the program
		/// lacks gives -1, which OpenGL silently ignores when a uniform is set there.
		/// </summary>
		private int modelID;
		private int viewID;
		private int projectionID;
		private int textureImageID;
		private int usesLightingID;
		private int ambientLightID;
		private int numLightsID;
		/// <summary>
		/// One location per light slot, indexed 0 to maxLights-1; empty until SetShaderProgram
		/// sizes them to maxLights.
		/// </summary>
		private int[] lightsPosition;
		private int[] lightsColor;
		private int[] lightsBrightness;

		/// <summary>
		/// Attribute locations for position, color and texture coordinates, looked up by name in
		/// SetShaderProgram.
		/// </summary>
		private uint vid;
		private uint cid;
		private uint tid;

		/// <summary>
		/// Created once and overwritten by every draw call, one buffer per attribute stream.
		/// </summary>
		private uint vbo;
		private uint cbo;
		private uint tbo;

		/// <summary>
		/// Stores the path and empty collections only; no GL work happens until Init. The path goes
		/// to ShaderManager, which appends "Graphics" directly, so it needs a trailing separator.
		/// </summary>
		public GraphicsDevice(string executingPath)
		{
			this.executingPath = executingPath;
			this.textureHandles = new List<uint>();

			this.lightsPosition = new int[0];
			this.lightsColor = new int[0];
			this.lightsBrightness = new int[0];

			this.originalWindowHeight = 0;
			this.originalWindowWidth = 0;
		}

		/// <summary>
		/// Order matters here: the context must exist before any state call, shaders must be
		/// compiled before they are attached, and the program must be linked before
		/// SetShaderProgram can query locations. Returns true in every case; compile problems are
		/// only printed by ShaderManager.
		/// </summary>
		public bool Init(IWindow window)
		{
			this.window = window;

			this.GLContext = GL.GetApi(this.window);

			this.ScreenWidth = window.Size.X;
			this.ScreenHeight = window.Size.Y;
			this.originalWindowWidth = window.FramebufferSize.X;
			this.originalWindowHeight = window.FramebufferSize.Y;

			// Depth writes on with a less-or-equal test, so a fragment at exactly the stored depth
			// still passes and a later quad at the same depth covers an earlier one.
			this.GLContext.DepthMask(true);
			this.GLContext.Enable(EnableCap.DepthTest);
			this.GLContext.DepthFunc(DepthFunction.Lequal);
			// Standard alpha blending: with source alpha 0.25 the result is 25% of the new color
			// plus 75% of what was already there.
			this.GLContext.Enable(EnableCap.Blend);
			this.GLContext.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactor.OneMinusSrcAlpha);

			this.shaderManager = new ShaderManager(this.executingPath);
			this.shaderManager.Load(this.GLContext);

			this.shader = this.GLContext.CreateProgram();

			// GetShaderID returns 0 for a name that ShaderManager did not load.
			this.GLContext.AttachShader(this.shader, this.shaderManager.GetShaderID("default.vert"));
			this.GLContext.AttachShader(this.shader, this.shaderManager.GetShaderID("default.frag"));

			this.GLContext.LinkProgram(this.shader);

			SetShaderProgram();

			return true;
		}

		/// <summary>
		/// Toggles between windowed and fullscreen and resizes the viewport to match; does nothing
		/// before Init.
		/// </summary>
		public void FlipWindowMode()
		{
			if (this.window is null || this.GLContext is null) { return; }

			if (this.fullScreen)
			{
				// Leaving fullscreen restores the viewport to the framebuffer size recorded in
				// Init.
				this.window.WindowState = WindowState.Normal;
				this.GLContext.Viewport(0, 0, (uint)this.originalWindowWidth, (uint)this.originalWindowHeight);
			}
			else
			{
				this.window.WindowState = WindowState.Fullscreen;

				// If the video mode reports no resolution, the window still goes fullscreen but
				// the viewport is left unchanged.
				Vector2D<int>? resolution = this.window.VideoMode.Resolution;
				if (resolution != null)
				{
					this.GLContext.Viewport(0, 0, (uint)resolution.Value.X, (uint)resolution.Value.Y);
				}
			}

			// The flag flips after the state change, so the next call takes the other branch.
			this.fullScreen = !this.fullScreen;
		}

		/// <summary>
		/// Uploads width*height RGBA pixels at one byte per channel, so bytes must hold
		/// width*height*4 entries: a 256x256 image needs 262,144. Returns 0 and creates nothing
		/// when there is no context.
		/// </summary>
		public unsafe uint CreateTextureHandle(byte[] bytes, int width, int height)
		{
			if (this.GLContext is null) { return 0; }

			GL gl = this.GLContext;

			uint handle = gl.GenTexture();

			// The new texture stays bound on unit 0 after return; each draw method binds its own
			// texture anyway.
			gl.ActiveTexture(TextureUnit.Texture0);
			gl.BindTexture(TextureTarget.Texture2D, handle);

			// fixed pins the managed array so the garbage collector cannot move it while OpenGL
			// reads through the pointer.
			fixed (byte* spBytes = bytes)
			{
				gl.TexImage2D(
					TextureTarget.Texture2D,
					0, //Base image level
					InternalFormat.Rgba8,
					(uint)width,
					(uint)height,
					0, //Border, always 0
					PixelFormat.Rgba, //Pixel format of data stored in memory. NOT format that we push
					PixelType.UnsignedByte, //Data type of each component. I.E float 4, int 32, unsigned char 8
					spBytes
				);
			}

			// Clamping keeps sampling at an edge from wrapping around to the opposite side.
			gl.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)GLEnum.ClampToEdge);
			gl.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)GLEnum.ClampToEdge);
			// This minification filter samples mipmaps, so the GenerateMipmap call below is
			// required; a texture without its mip levels is incomplete and samples as black.
			gl.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)GLEnum.LinearMipmapLinear);
			gl.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)GLEnum.Linear);
			// Mip levels 0 through 8: a 256x256 texture halves down to 1x1 exactly at level 8.
			gl.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureBaseLevel, 0);
			gl.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMaxLevel, 8);
			gl.GenerateMipmap(TextureTarget.Texture2D);

			// Tracked so Dispose can delete it.
			this.textureHandles.Add(handle);

			return handle;
		}

		/// <summary>
		/// Clears color and depth at the start of a frame; without the depth clear, the previous
		/// frame's depth values would reject new fragments.
		/// </summary>
		public void StartDraw()
		{
			if (this.GLContext is null) { return; }
			if (this.window is null) { return; }

			GL gl = this.GLContext;

			gl.Clear((uint)GLEnum.ColorBufferBit);
			gl.Clear((uint)GLEnum.DepthBufferBit);
		}

		/// <summary>
		/// Makes the program current and creates and binds the vertex array that records later
		/// attribute setup. Also caches all uniform and attribute locations and creates the three
		/// shared buffers. Init calls it once after linking.
		/// </summary>
		public unsafe void SetShaderProgram()
		{
			if (this.GLContext is null) { return; }

			GL gl = this.GLContext;

			gl.UseProgram(this.shader);
			gl.VertexAttribPointer(0, 3, GLEnum.Float, false, 12, null);
			gl.EnableVertexAttribArray(0);

			// Later VertexAttribPointer and EnableVertexAttribArray calls are stored in this bound
			// vertex array.
			this.vao = gl.GenVertexArray();
			gl.BindVertexArray(this.vao);

			this.modelID = gl.GetUniformLocation(this.shader, "model");
			this.viewID = gl.GetUniformLocation(this.shader, "view");
			this.projectionID = gl.GetUniformLocation(this.shader, "projection");
			this.textureImageID = gl.GetUniformLocation(this.shader, "textureImage");
			this.usesLightingID = gl.GetUniformLocation(this.shader, "usesLighting");
			this.ambientLightID = gl.GetUniformLocation(this.shader, "ambientLight");
			this.numLightsID = gl.GetUniformLocation(this.shader, "numLights");
			
			this.lightsPosition = new int[this.maxLights];
			this.lightsBrightness = new int[this.maxLights];
			this.lightsColor = new int[this.maxLights];

			// Struct members of a uniform array must be looked up one by one, so this builds names
			// from lights[0].position up to lights[15].brightness.
			for (int i = 0; i < this.maxLights; i++)
			{
				this.lightsPosition[i] = gl.GetUniformLocation(this.shader, "lights[" + i + "].position"); //Ex, lights[0].position
				this.lightsColor[i] = gl.GetUniformLocation(this.shader, "lights[" + i + "].color"); //Ex, lights[0].color
				this.lightsBrightness[i] = gl.GetUniformLocation(this.shader, "lights[" + i + "].brightness"); //Ex, lights[0].brightness
			}

			this.vid = (uint)gl.GetAttribLocation(this.shader, "v_vertices");
			this.cid = (uint)gl.GetAttribLocation(this.shader, "v_color");
			this.tid = (uint)gl.GetAttribLocation(this.shader, "v_texturePoints");

			// Shared by every draw method; each draw replaces their contents.
			this.vbo = gl.GenBuffer();
			this.cbo = gl.GenBuffer();
			this.tbo = gl.GenBuffer();
		}

		/// <summary>
		/// Draws a batch of quads that share one texture in a single call, using the camera's view
		/// and projection. The arrays hold all quads back to back: per vertex, 3 position floats, 3
		/// color floats and 2 texture-coordinate floats, with six vertices per quad.
		/// </summary>
		public unsafe void DrawQuadsWithCamera(ViewCamera camera, Quads quads, Light ambientLight)
		{
			if (this.GLContext is null) { return; }
			// An empty batch returns before any uniform is set or buffer touched.
			if (quads.Count == 0) { return; }

			GL gl = this.GLContext;

			float[] vertSpan = quads.Vertices;
			float[] colorSpan = quads.ColorMask;
			float[] texSpan = quads.TexturePoints;

			//Model matrix
			Matrix4x4 model = Matrix4x4.Identity;
			// With transpose false, the 16 floats are read in Matrix4x4's own field order, M11
			// through M44; an identity model applies no per-object transform.
			gl.UniformMatrix4(this.modelID, 1, false, (float*)&model);

			//View matrix
			Matrix4x4 view = camera.GetViewMatrix();
			gl.UniformMatrix4(this.viewID, 1, false, (float*)&view);

			//Projection matrix
			Matrix4x4 projection = camera.GetProjectionMatrix(this.ScreenWidth, this.ScreenHeight, 60);
			// The third argument is 60 here but 45 in DrawQuadWithCamera, so the two methods
			// project the same camera differently.
			gl.UniformMatrix4(this.projectionID, 1, false, (float*)&projection);

			//Textures
			gl.ActiveTexture(TextureUnit.Texture0);
			// The sampler uniform gets the unit index 0, not the texture handle.
			gl.BindTexture(TextureTarget.Texture2D, quads.Texture.Handle);
			gl.Uniform1(this.textureImageID, 0);

			//Lighting
			if (quads.UsesLighting)
			{
				gl.Uniform1(this.usesLightingID, 1);
			}
			else
			{
				gl.Uniform1(this.usesLightingID, 0);
			}

			// Ambient color is sent even when usesLighting is 0.
			gl.Uniform3(this.ambientLightID, ambientLight.Color);

			// Clamps the count sent to the shader: 20 lights send 16, 5 lights send 5.
			if (quads.Lights.Count > this.maxLights)
			{
				gl.Uniform1(this.numLightsID, this.maxLights);
			}
			else
			{
				gl.Uniform1(this.numLightsID, quads.Lights.Count);
			}

			int numLightsToPush = quads.Lights.Count > this.maxLights ? this.maxLights : quads.Lights.Count;

			// Only the first numLightsToPush slots are overwritten; higher slots keep whatever an
			// earlier draw stored.
			for (int i = 0; i < numLightsToPush; i++)
			{
				gl.Uniform3(this.lightsPosition[i], quads.Lights[i].Position);
				gl.Uniform3(this.lightsColor[i], quads.Lights[i].Color);
				gl.Uniform1(this.lightsBrightness[i], quads.Lights[i].Brightness);
			}

			//Vertices
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.vbo);
			// The buffer must be bound first because BufferData and VertexAttribPointer both act
			// on the current ArrayBuffer. The size is length*4 because a float is 4 bytes: 3 quads
			// have 54 position floats, or 216 bytes.
			fixed (float* sp = &vertSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(vertSpan.Length * 4), sp, BufferUsageARB.StaticDraw);
			}
			
			// Stride 0 means tightly packed: three floats per vertex, starting at offset 0 of vbo.
			gl.VertexAttribPointer(this.vid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.vid);

			//Color masks
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.cbo);
			fixed (float* cp = &colorSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(colorSpan.Length * 4), cp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.cid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.cid);

			//Texture points
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.tbo);
			fixed (float* tp = &texSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(texSpan.Length * 4), tp, BufferUsageARB.StaticDraw);
			}
			
			// Two floats per vertex; DrawArrays then reads 6 * Count vertices, e.g. 18 for 3
			// quads, so each array must cover that many.
			gl.VertexAttribPointer(this.tid, 2, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.tid);

			//Draw
			gl.DrawArrays(GLEnum.Triangles, 0, (uint)(6 * quads.Count));
		}

		/// <summary>
		/// Same steps as DrawQuadsWithCamera for a single quad drawn as six vertices. There is no
		/// empty check, so the quad's arrays must be non-empty; &amp;array[0] on an empty array
		/// throws IndexOutOfRangeException.
		/// </summary>
		public unsafe void DrawQuadWithCamera(ViewCamera camera, Quad quad, Light ambientLight)
		{
			if (this.GLContext is null) { return; }

			GL gl = this.GLContext;

			//Model matrix
			Matrix4x4 model = Matrix4x4.Identity;
			gl.UniformMatrix4(this.modelID, 1, false, (float*)&model);

			//View matrix
			Matrix4x4 view = camera.GetViewMatrix();
			gl.UniformMatrix4(this.viewID, 1, false, (float*)&view);

			//Projection matrix
			Matrix4x4 projection = camera.GetProjectionMatrix(this.ScreenWidth, this.ScreenHeight, 45);
			gl.UniformMatrix4(this.projectionID, 1, false, (float*)&projection);

			//Textures
			gl.ActiveTexture(TextureUnit.Texture0);
			gl.BindTexture(TextureTarget.Texture2D, quad.Texture.Handle);
			gl.Uniform1(this.textureImageID, 0);

			//Lighting
			if (quad.UsesLighting)
			{
				gl.Uniform1(this.usesLightingID, 1);
			}
			else
			{
				gl.Uniform1(this.usesLightingID, 0);
			}

			gl.Uniform3(this.ambientLightID, ambientLight.Color);

			if (quad.Lights.Count > this.maxLights)
			{
				gl.Uniform1(this.numLightsID, this.maxLights);
			}
			else
			{
				gl.Uniform1(this.numLightsID, quad.Lights.Count);
			}

			int numLightsToPush = quad.Lights.Count > this.maxLights ? this.maxLights : quad.Lights.Count;

			for (int i = 0; i < numLightsToPush; i++)
			{
				gl.Uniform3(this.lightsPosition[i], quad.Lights[i].Position);
				gl.Uniform3(this.lightsColor[i], quad.Lights[i].Color);
				gl.Uniform1(this.lightsBrightness[i], quad.Lights[i].Brightness);
			}

			//Vertices
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.vbo);
			// One quad is six vertices: 18 position floats, 72 bytes.
			fixed (float* sp = &quad.Vertices[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(quad.Vertices.Length * 4), sp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.vid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.vid);

			//Color masks
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.cbo);
			fixed (float* cp = &quad.ColorMask[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(quad.ColorMask.Length * 4), cp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.cid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.cid);

			//Texture points
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.tbo);
			fixed (float* tp = &quad.TexturePoints[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(quad.TexturePoints.Length * 4), tp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.tid, 2, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.tid);

			//Draw
			gl.DrawArrays(GLEnum.Triangles, 0, 6);
		}

		/// <summary>
		/// Draws one quad with identity model, view and projection matrices, so no camera moves it.
		/// Its lighting uniforms are zeroed so that values left by a lit draw do not carry over.
		/// </summary>
		public unsafe void DrawQuadRelative(Quad quad)
		{
			if (this.GLContext is null) { return; }

			GL gl = this.GLContext;

			float[] vertSpan = quad.Vertices;
			float[] colorSpan = quad.ColorMask;
			float[] texSpan = quad.TexturePoints;

			//Model matrix
			Matrix4x4 model = Matrix4x4.Identity;
			gl.UniformMatrix4(this.modelID, 1, false, (float*)&model);

			//View matrix
			Matrix4x4 view = Matrix4x4.Identity;
			gl.UniformMatrix4(this.viewID, 1, false, (float*)&view);

			//Projection matrix
			Matrix4x4 projection = Matrix4x4.Identity;
			gl.UniformMatrix4(this.projectionID, 1, false, (float*)&projection);

			//Textures
			gl.ActiveTexture(TextureUnit.Texture0);
			gl.BindTexture(TextureTarget.Texture2D, quad.Texture.Handle);
			gl.Uniform1(this.textureImageID, 0);
			// Lighting is switched off and ambient is set to black.
			gl.Uniform1(this.usesLightingID, 0);
			gl.Uniform3(this.ambientLightID, (ReadOnlySpan<float>)new float[] { 0, 0, 0 });

			// All 16 slots are zeroed, not only used ones; numLights itself is not written here.
			for (int i = 0; i < this.maxLights; i++)
			{
				gl.Uniform3(this.lightsPosition[i], (ReadOnlySpan<float>)new float[] { 0, 0, 0 });
				gl.Uniform3(this.lightsColor[i], (ReadOnlySpan<float>)new float[] { 0, 0, 0 });
				gl.Uniform1(this.lightsBrightness[i], (ReadOnlySpan<float>)new float[] { 0 });
			}

			//Vertices
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.vbo);
			fixed (float* sp = &vertSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(vertSpan.Length * 4), sp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.vid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.vid);

			//Color masks
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.cbo);
			fixed (float* cp = &colorSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(colorSpan.Length * 4), cp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.cid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.cid);

			//Texture points
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.tbo);
			fixed (float* tp = &texSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(texSpan.Length * 4), tp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.tid, 2, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.tid);

			//Draw
			gl.DrawArrays(GLEnum.Triangles, 0, 6);
		}

		/// <summary>
		/// Batch form of DrawQuadRelative, with the same identity matrices and cleared lighting. It
		/// returns early on an empty batch and otherwise draws 6 * Count vertices.
		/// </summary>
		public unsafe void DrawQuadsRelative(Quads quads)
		{
			if (this.GLContext is null) { return; }
			if (quads.Count == 0) { return; }

			GL gl = this.GLContext;

			float[] vertSpan = quads.Vertices;
			float[] colorSpan = quads.ColorMask;
			float[] texSpan = quads.TexturePoints;

			//Model matrix
			Matrix4x4 model = Matrix4x4.Identity;
			gl.UniformMatrix4(this.modelID, 1, false, (float*)&model);

			//View matrix
			Matrix4x4 view = Matrix4x4.Identity;
			gl.UniformMatrix4(this.viewID, 1, false, (float*)&view);

			//Projection matrix
			Matrix4x4 projection = Matrix4x4.Identity;
			gl.UniformMatrix4(this.projectionID, 1, false, (float*)&projection);

			//Textures
			gl.ActiveTexture(TextureUnit.Texture0);
			gl.BindTexture(TextureTarget.Texture2D, quads.Texture.Handle);
			gl.Uniform1(this.textureImageID, 0);
			gl.Uniform1(this.usesLightingID, 0);
			gl.Uniform3(this.ambientLightID, (ReadOnlySpan<float>)new float[] { 0, 0, 0 });

			for (int i = 0; i < this.maxLights; i++)
			{
				gl.Uniform3(this.lightsPosition[i], (ReadOnlySpan<float>)new float[] { 0, 0, 0 });
				gl.Uniform3(this.lightsColor[i], (ReadOnlySpan<float>)new float[] { 0, 0, 0 });
				gl.Uniform1(this.lightsBrightness[i], (ReadOnlySpan<float>)new float[] { 0 });
			}

			//Vertices
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.vbo);
			fixed (float* sp = &vertSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(vertSpan.Length * 4), sp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.vid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.vid);

			//Color masks
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.cbo);
			fixed (float* cp = &colorSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(colorSpan.Length * 4), cp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.cid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.cid);

			//Texture points
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.tbo);
			fixed (float* tp = &texSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(texSpan.Length * 4), tp, BufferUsageARB.StaticDraw);
			}
			
			gl.VertexAttribPointer(this.tid, 2, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.tid);

			//Draw
			gl.DrawArrays(GLEnum.Triangles, 0, (uint)(6 * quads.Count));
		}

		//Does not take into account any lighting and uses an orthographic projection to allow drawing based on screen pixel dimensions
		public unsafe void DrawQuadPixel(Quad quad)
		{
			// Only usesLighting is written; ambient and light uniforms keep whatever the previous
			// draw set.
			if (this.GLContext is null) { return; }

			GL gl = this.GLContext;

			float[] vertSpan = quad.Vertices;
			float[] colorSpan = quad.ColorMask;
			float[] texSpan = quad.TexturePoints;

			//Model matrix
			Matrix4x4 model = Matrix4x4.Identity;
			gl.UniformMatrix4(this.modelID, 1, false, (float*)&model);

			//View matrix
			Matrix4x4 view = Matrix4x4.Identity;
			gl.UniformMatrix4(this.viewID, 1, false, (float*)&view);

			//Projection matrix
			Matrix4x4 projection = Matrix4x4.CreateOrthographic(this.ScreenWidth, this.ScreenHeight, -1, 1);
			// The orthographic matrix is centred on the origin: on an 800x600 screen it maps x
			// from -400..400 and y from -300..300 to -1..1, so (400, 300) is the top-right corner.
			// Depth must lie within -1..1.
			gl.UniformMatrix4(this.projectionID, 1, false, (float*)&projection);

			//Textures
			gl.ActiveTexture(TextureUnit.Texture0);
			gl.BindTexture(TextureTarget.Texture2D, quad.Texture.Handle);
			gl.Uniform1(this.textureImageID, 0);

			//Lighting
			gl.Uniform1(this.usesLightingID, 0);

			//Vertices
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.vbo);
			fixed (float* sp = &vertSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(vertSpan.Length * 4), sp, BufferUsageARB.StaticDraw);
			}

			gl.VertexAttribPointer(this.vid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.vid);

			//Color masks
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.cbo);
			fixed (float* cp = &colorSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(colorSpan.Length * 4), cp, BufferUsageARB.StaticDraw);
			}

			gl.VertexAttribPointer(this.cid, 3, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.cid);

			//Texture points
			gl.BindBuffer(BufferTargetARB.ArrayBuffer, this.tbo);
			fixed (float* tp = &texSpan[0])
			{
				gl.BufferData(BufferTargetARB.ArrayBuffer, (nuint)(texSpan.Length * 4), tp, BufferUsageARB.StaticDraw);
			}

			gl.VertexAttribPointer(this.tid, 2, GLEnum.Float, false, 0, null);
			gl.EnableVertexAttribArray(this.tid);

			//Draw
			gl.DrawArrays(GLEnum.Triangles, 0, 6);
		}

		/// <summary>
		/// Does no GL work beyond the context check.
		/// </summary>
		public void EndDraw()
		{
			if (this.GLContext is null) { return; }
		}

		/// <summary>
		/// Deletes the buffers, vertex array and program, then every texture made by
		/// CreateTextureHandle; does nothing if Init never set a context. The context must still be
		/// current, so call it before the window closes.
		/// </summary>
		public void Dispose()
		{
			if (this.GLContext is null) { return; }

			GL gl = this.GLContext;

			gl.DeleteBuffer(this.vbo);
			gl.DeleteBuffer(this.cbo);
			gl.DeleteBuffer(this.tbo);
			gl.DeleteVertexArray(this.vao);
			gl.DeleteProgram(this.shader);

			foreach (uint texture in this.textureHandles)
			{
				this.GLContext.DeleteTexture(texture);
			}
		}
	}
}
