using System.Diagnostics;
using System.Numerics;
using System.Reflection;
using FirstPersonShooter.Screen;
using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using GameEngine.Support;
using RawResources.Models.Resources;
using Silk.NET.OpenGL;
using Texture = GameEngine.Graphics.Texture;
using Xunit;

namespace FirstPersonShooter.Tests;

/// <summary>The program's start, its window, input, drawing and text.</summary>
[Collection("game")]
public class EngineTests
{
    private readonly GameFixture fixture;

    public EngineTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>Runs xdotool against the game's display, from the game's thread between two updates.</summary>
    private void Xdo(string arguments) => fixture.Do(_ =>
    {
        using var process = Process.Start(new ProcessStartInfo("xdotool", arguments))!;
        process.WaitForExit();
    });

    [Fact]
    public void StartOpensTheWindowLoadsContentAndShowsTheMainMenuWithItsMusic()
    {
        fixture.Do(game =>
        {
            Assert.True(game.Initialised);
            Assert.Equal((1280, 720), (game.GraphicsDevice.ScreenWidth, game.GraphicsDevice.ScreenHeight));
            Assert.NotEqual(0u, game.TextureManager.GetTextureByName("graphics/ui/cursor.png")!.Handle);
            Assert.NotNull(game.SoundManager.GetSoundByName("sounds/pickup.wav"));
            Assert.NotNull(game.LevelFactory.GetLevel(1).SkyBoxTexture);
            game.ActivateScreen(ScreenTypes.MainMenu);
            Assert.IsType<MainMenuScreen>(game.ActiveScreen);
            Assert.Same(game.SoundManager.GetSoundByName("songs/title.wav"), game.BackgroundMusic);
            Assert.True(game.BackgroundMusic.IsPlaying());
        });
        Assert.DoesNotContain("Error compiling", fixture.ConsoleOutput.ToString());
    }

    private static unsafe byte[] PixelAt(GL gl, int x, int y)
    {
        byte[] pixel = new byte[4];
        fixed (byte* p = pixel) { gl.ReadPixels(x, y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, p); }
        return pixel;
    }

    /// <summary>The shaders draw a texture's colour, and light a lit quad by the ambient light and by
    /// each light's reach.</summary>
    [Fact]
    public void ShadersDrawTexturesAndLightThemByDistance()
    {
        fixture.Do(game =>
        {
            GraphicsDevice device = game.GraphicsDevice;
            GL gl = device.GLContext!;
            Texture background = game.TextureManager.GetTextureByName("graphics/ui/title-background.png")!;
            Texture white = game.TextureManager.GetTextureByName("graphics/textures/pickup-health.png")!;

            var corners = new List<Vector3> { new(-1, -1, 0.5f), new(1, -1, 0.5f), new(-1, 1, 0.5f), new(1, 1, 0.5f) };
            device.StartDraw();
            device.DrawQuadRelative(new Quad(corners, background, new List<Light>(), false, false));
            Assert.Equal(new byte[] { 20, 20, 60, 255 }, PixelAt(gl, 640, 360));

            var camera = new ViewCamera { Position = new Vector3(0, 0, 0), Direction = new Vector3(0, 1, 0) };
            var wall = new List<Vector3> { new(-500, 100, -500), new(500, 100, -500), new(-500, 100, 500), new(500, 100, 500) };
            var lights = new List<Light> { new Light(0, new Vector3(0, 50, 0), new Vector3(1, 1, 1), 100) };
            var ambient = new Light(-1, Vector3.Zero, new Vector3(0.2f, 0.2f, 0.2f), 0);

            foreach (bool lit in new[] { false, true })
            {
                device.StartDraw();
                var quads = new Quads();
                quads.Add(new Quad(wall, white, lights, lit, false));
                device.DrawQuadsWithCamera(camera, quads, ambient);
                // Unlit: the texture as it is. Lit: ambient 0.2 plus half the light, 50 of its 100 away.
                Assert.InRange(PixelAt(gl, 640, 360)[0], lit ? 170 : 254, lit ? 187 : 255);
            }

            // A camera away from the origin still looks along its direction, at the wall.
            camera.Position = new Vector3(300, 0, 0);
            device.StartDraw();
            var moved = new Quads();
            moved.Add(new Quad(wall, white, lights, false, false));
            device.DrawQuadsWithCamera(camera, moved, ambient);
            Assert.Equal(255, PixelAt(gl, 640, 360)[0]);
        });
    }

    /// <summary>A WAV with the extensible format's longer fmt chunk and a cue chunk before its
    /// data loads, and its file is not held open afterwards.</summary>
    [Fact]
    public void SoundsLoadPastChunksTheyDoNotUseAndLeaveTheirFileFree()
    {
        string folder = Directory.CreateTempSubdirectory("sound").FullName + Path.DirectorySeparatorChar;
        string file = Path.Combine(folder, "Content", "extensible.wav");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        using (var writer = new BinaryWriter(File.Create(file)))
        {
            writer.Write("RIFF"u8);
            writer.Write(4 + 48 + 12 + 12);
            writer.Write("WAVEfmt "u8);
            writer.Write(40);
            writer.Write((short)-2);
            writer.Write((short)1);
            writer.Write(22050);
            writer.Write(44100);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write((short)22);
            writer.Write(new byte[22]);
            writer.Write("cue "u8);
            writer.Write(4);
            writer.Write(0);
            writer.Write("data"u8);
            writer.Write(4);
            writer.Write(0);
        }

        var manager = new SoundManager(new AudioDevice(), folder);
        var open = fixture.Do(_ =>
        {
            // No collection may close a forgotten handle before the open files are listed.
            GC.TryStartNoGCRegion(64_000_000);
            manager.Load(new[] { new SoundDefinition { Key = 1, Filename = "extensible.wav" } });
            var files = Directory.GetFiles("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget).ToList();
            GC.EndNoGCRegion();
            return files;
        });
        Assert.NotNull(manager.GetSoundByName("extensible.wav"));
        Assert.DoesNotContain(file, open);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void FontRendererDrawsEachLineInTheColourAsked()
    {
        Texture texture = fixture.Do(game => game.FontRenderer.RenderString("kongtext", "HI\nHI", 20, 255, 0, 0));
        // One font size a character wide (the newline too), two a line plus one tall.
        Assert.Equal((100, 60), (texture.Width, texture.Height));
        var ink = Enumerable.Range(0, texture.Width * texture.Height).Where(i => texture.RGBA[i * 4 + 3] > 200).ToList();
        Assert.NotEmpty(ink);
        Assert.All(ink, i => Assert.Equal(new byte[] { 255, 0, 0 }, texture.RGBA[(i * 4)..(i * 4 + 3)]));
        // The rows are flipped bottom-up: the first line is in the upper rows, the second below it.
        var rows = ink.Select(i => i / texture.Width).ToList();
        Assert.Contains(rows, r => r < 30);
        Assert.Contains(rows, r => r >= 30);
        Assert.Contains(texture.RGBA.Where((_, i) => i % 4 == 3), a => a == 0);
    }

    /// <summary>Keys, mouse moves, clicks and the wheel sent to the window reach InputDevice; F12
    /// asks the program to quit and ` flips the window mode.</summary>
    [Fact]
    public void TheWindowAnswersKeysMouseAndWheelThroughInputDevice()
    {
        Xdo("mousemove 600 300 keydown w mousedown 1");
        var state = fixture.Until(game => game.InputDevice.GetState(), s => s.Up && s.Shoot);
        Assert.False(state.Down || state.Reload);

        // The first move after the anchor is set only re-anchors the mouse, so no jump is seen.
        Xdo("keyup w mouseup 1 mousemove 610 310");
        fixture.Until(game => game.InputDevice.GetState(), s => s.MousePosition.X == 610 && !s.Up && !s.Shoot);
        Xdo("mousemove 650 340");
        state = fixture.Until(game => game.InputDevice.GetState(), s => s.MousePosition.X == 650);
        Assert.Equal(new Vector2(40, 30), state.MouseMovement);
        Assert.Equal(new Vector2(650, 720 - 340), state.MousePosition);

        // The wheel counts for the one update after it turns.
        Xdo("click 5");
        Assert.True(fixture.Until(game => game.InputDevice.GetState().NextWeapon, next => next));
        Assert.False(fixture.Do(game => game.InputDevice.GetState().NextWeapon));

        Xdo("keydown F12");
        fixture.Until(game => game.InputDevice.GetState().CloseProgram, close => close);
        fixture.Do(game =>
        {
            game.Tick();
            Assert.True(game.RequestToQuit);
            game.RequestToQuit = false;
        });
        Xdo("keyup F12");

        FieldInfo fullScreen = typeof(GraphicsDevice).GetField("fullScreen", BindingFlags.NonPublic | BindingFlags.Instance)!;
        Xdo("keydown grave");
        fixture.Until(game => game.InputDevice.GetState().ResolutionChange, flip => flip);
        fixture.Do(game =>
        {
            game.Tick(10);
            Assert.True((bool)fullScreen.GetValue(game.GraphicsDevice)!);
            game.Tick(10);
            Assert.False((bool)fullScreen.GetValue(game.GraphicsDevice)!);
        });
        Xdo("keyup grave");
    }

    [Fact]
    public void EngineHelpersKeepAnglesInRangeAndTimeSections()
    {
        Assert.Equal(0.5f, MathExtensions.FixYawAngle(0.5f + MathF.PI * 2), 4);
        Assert.Equal(MathF.PI * 2 - 0.5f, MathExtensions.FixYawAngle(-0.5f), 4);
        Assert.Equal(0.01f, MathExtensions.FixPitchAngle(-1));
        Assert.Equal(3.1315928f, MathExtensions.FixPitchAngle(4));
        Assert.Equal(5, MathExtensions.Distance(0, 0, 3, 4));
        Assert.Equal(new Vector3(1, 0, 0.2f), MathExtensions.ConvertColorToVector3(System.Drawing.Color.FromArgb(255, 0, 51)));

        var timer = new PerformanceTimer();
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            timer.DisplayResults();
            Assert.Equal("", output.ToString());
            timer.Start();
            Thread.Sleep(20);
            timer.AddTime("draw");
            try { timer.DisplayResults(); } catch (IOException) { }
        }
        finally { Console.SetOut(previous); }
        Assert.Contains("draw : 100.0", output.ToString());
    }
}
