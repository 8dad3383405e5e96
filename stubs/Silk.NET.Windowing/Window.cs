// Stand-in for Silk.NET.Windowing, which NuGet does not serve here: only the members that the
// engine calls, handing the window, its OpenGL context and its loop on to GLFW 3 (Glfw.cs).
using Silk.NET.Core.Contexts;
using Silk.NET.Maths;

namespace Silk.NET.Windowing
{
    public enum WindowState
    {
        /// <summary>
        /// Only Normal and Fullscreen exist here; Silk.NET's WindowState also has Minimized and
        /// Maximized.
        /// </summary>
        Normal,
        Fullscreen
    }

    public struct WindowOptions
    {
        public Vector2D<int> Size;
        public string Title;
        public double UpdatesPerSecond;
        public int PreferredDepthBufferBits;
        public WindowState WindowState;

        public static WindowOptions Default => new WindowOptions
        {
            Size = new Vector2D<int>(1280, 720),
            Title = string.Empty,
            UpdatesPerSecond = 60,
            PreferredDepthBufferBits = 24,
            WindowState = WindowState.Normal
        };
    }

    public struct VideoMode
    {
        public Vector2D<int>? Resolution;
    }

    public interface IWindow : IGLContextSource
    {
        event Action Load;
        event Action<double> Update;
        event Action<double> Render;
        event Action<Vector2D<int>> Resize;
        event Action Closing;

        Vector2D<int> Size { get; }
        Vector2D<int> FramebufferSize { get; }
        VideoMode VideoMode { get; }
        WindowState WindowState { get; set; }

        void Run();
        void Close();
    }

    public static class Window
    {
        /// <summary>Nothing is opened here: the real window is made when Run starts.</summary>
        public static IWindow Create(WindowOptions options)
        {
            return new GlfwWindow(options);
        }
    }

    internal sealed unsafe class GlfwWindow : IWindow, IGLContext
    {
        private WindowOptions options;
        private Glfw.SizeCallback? sizeCallback;

        public event Action? Load;
        public event Action<double>? Update;
        public event Action<double>? Render;
        public event Action<Vector2D<int>>? Resize;
        public event Action? Closing;
        /// <summary>Raised after each Update: the input context clears what it counted since.</summary>
        public event Action? Updated;

        public IntPtr Handle { get; private set; }

        public GlfwWindow(WindowOptions options)
        {
            this.options = options;
        }

        public Vector2D<int> Size
        {
            get
            {
                if (Handle == IntPtr.Zero) { return options.Size; }
                Glfw.GetWindowSize(Handle, out int width, out int height);
                return new Vector2D<int>(width, height);
            }
        }

        public Vector2D<int> FramebufferSize
        {
            get
            {
                if (Handle == IntPtr.Zero) { return options.Size; }
                Glfw.GetFramebufferSize(Handle, out int width, out int height);
                return new Vector2D<int>(width, height);
            }
        }

        public VideoMode VideoMode
        {
            get
            {
                Glfw.VideoMode* mode = Glfw.GetVideoMode(Glfw.GetPrimaryMonitor());
                if (mode == null) { return new VideoMode(); }
                return new VideoMode { Resolution = new Vector2D<int>(mode->Width, mode->Height) };
            }
        }

        public WindowState WindowState
        {
            get { return options.WindowState; }
            set
            {
                if (Handle != IntPtr.Zero && value != options.WindowState)
                {
                    IntPtr monitor = Glfw.GetPrimaryMonitor();
                    Glfw.VideoMode* mode = Glfw.GetVideoMode(monitor);
                    if (value == WindowState.Fullscreen && mode != null)
                    {
                        Glfw.SetWindowMonitor(Handle, monitor, 0, 0, mode->Width, mode->Height, mode->RefreshRate);
                    }
                    else
                    {
                        Glfw.SetWindowMonitor(Handle, IntPtr.Zero, 0, 0, options.Size.X, options.Size.Y, 0);
                    }
                }
                options.WindowState = value;
            }
        }

        public IGLContext? GLContext => this;

        IGLContextSource? IGLContext.Source => this;

        public bool IsCurrent => Handle != IntPtr.Zero && Glfw.GetCurrentContext() == Handle;

        /// <summary>
        /// Opens the window, makes its context current and raises Load, then Update and Render at
        /// UpdatesPerSecond until Close or the window's close button; then Closing.
        /// </summary>
        public void Run()
        {
            if (Glfw.Init() == 0)
            {
                throw new InvalidOperationException("GLFW could not be initialised (is there a display?)");
            }
            Glfw.WindowHint(Glfw.DepthBits, options.PreferredDepthBufferBits);
            IntPtr monitor = options.WindowState == WindowState.Fullscreen ? Glfw.GetPrimaryMonitor() : IntPtr.Zero;
            Handle = Glfw.CreateWindow(options.Size.X, options.Size.Y, options.Title, monitor, IntPtr.Zero);
            if (Handle == IntPtr.Zero)
            {
                Glfw.Terminate();
                throw new InvalidOperationException("GLFW could not create the window");
            }
            // Resize is raised from the framebuffer-size callback, so it reports framebuffer
            // pixels. Silk.NET raises Resize with the window size and reports the framebuffer
            // through a separate FramebufferResize event.
            sizeCallback = (window, width, height) => Resize?.Invoke(new Vector2D<int>(width, height));
            Glfw.SetFramebufferSizeCallback(Handle, sizeCallback);
            MakeCurrent();
            Load?.Invoke();

            double step = 1.0 / (options.UpdatesPerSecond > 0 ? options.UpdatesPerSecond : 60);
            double last = Glfw.GetTime();
            while (Glfw.WindowShouldClose(Handle) == 0)
            {
                Glfw.PollEvents();
                double now = Glfw.GetTime();
                // Update and Render run together once per step, with the same delta. Silk.NET
                // times them separately, by UpdatesPerSecond and FramesPerSecond.
                Update?.Invoke(now - last);
                Updated?.Invoke();
                Render?.Invoke(now - last);
                SwapBuffers();
                last = now;
                double wait = step - (Glfw.GetTime() - now);
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }

            Closing?.Invoke();
            Glfw.DestroyWindow(Handle);
            Handle = IntPtr.Zero;
            Glfw.Terminate();
        }

        public void Close()
        {
            if (Handle != IntPtr.Zero) { Glfw.SetWindowShouldClose(Handle, 1); }
        }

        public void MakeCurrent() => Glfw.MakeContextCurrent(Handle);

        public void Clear() => Glfw.MakeContextCurrent(IntPtr.Zero);

        public void SwapBuffers() => Glfw.SwapBuffers(Handle);

        public void SwapInterval(int interval) => Glfw.SwapInterval(interval);

        public IntPtr GetProcAddress(string proc, int? slot = null)
        {
            IntPtr address = Glfw.GetProcAddress(proc);
            if (address == IntPtr.Zero) { throw new EntryPointNotFoundException(proc); }
            return address;
        }

        public bool TryGetProcAddress(string proc, out IntPtr addr, int? slot = null)
        {
            addr = Glfw.GetProcAddress(proc);
            return addr != IntPtr.Zero;
        }

        /// <summary>
        /// Dispose does nothing here, because the window is destroyed and GLFW terminated when Run
        /// returns; Silk.NET's Dispose frees the window.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
