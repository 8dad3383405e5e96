using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Input;
using Silk.NET.Maths;
using Silk.NET.Windowing;
using System.Reflection;

namespace GameEngine
{
    public class Game : IDisposable
    {
        private IWindow window;
        private bool initializeToFullScreen;

        /// <summary>
        /// The path that the application is running from
        /// </summary>
        public string ExecutingPath { get; }

        /// <summary>
        /// The graphics device
        /// </summary>
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// The input device
        /// </summary>
        public InputDevice InputDevice { get; private set; }

        /// <summary>
        /// The audio device
        /// </summary>
        public AudioDevice AudioDevice { get; private set; }

        /// <summary>
        /// The font renderer
        /// </summary>
        public FontRenderer FontRenderer { get; private set; }

        /// <summary>
        /// Flag to request to close the game
        /// </summary>
        public bool RequestToQuit { get; set; }

        /// <summary>
        /// Manages textures
        /// </summary>
        public TextureManager TextureManager { get; private set; }

        /// <summary>
        /// Manages sounds
        /// </summary>
        public SoundManager SoundManager { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Game(int screenWidth, int screenHeight, bool fullscreen)
        {
            // The trailing separator lets every manager build content paths by plain
            // concatenation.
            ExecutingPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
            GraphicsDevice = new GraphicsDevice(ExecutingPath);
            InputDevice = new InputDevice(GraphicsDevice);
            AudioDevice = new AudioDevice();
            RequestToQuit = false;
            initializeToFullScreen = fullscreen;
            // The managers are built before the window exists, so they can only hold references
            // here; device setup waits for the window's Load event.
            TextureManager = new TextureManager(GraphicsDevice, ExecutingPath);
            SoundManager = new SoundManager(AudioDevice, ExecutingPath);
            FontRenderer = new FontRenderer(GraphicsDevice, ExecutingPath);

            var options = WindowOptions.Default;
            options.Size = new Vector2D<int>(screenWidth, screenHeight);
            options.Title = "Shooter";
            options.UpdatesPerSecond = 60;
            options.PreferredDepthBufferBits = 16;
            if (initializeToFullScreen)
            {
                options.WindowState = WindowState.Fullscreen;
            }
            // All handlers are attached right after creation and before Run, so none of the
            // window's events are missed.
            window = Window.Create(options);

            window.Load += MyWindow_Load;
            window.Update += MyWindow_Update;
            window.Render += MyWindow_Render;
            window.Resize += Window_Resize;
            window.Closing += Window_Closing;
        }

        /// <summary>
        /// Run the game
        /// </summary>
        public void Run()
        {
            window.Run();
        }

        /// <summary>
        /// The window is closing
        /// </summary>
        private void Window_Closing()
        {
            // Closing disposes the devices, so nothing may touch them after the window starts
            // closing.
            Dispose();
        }

        /// <summary>
        /// The window was resized
        /// </summary>
        private void Window_Resize(Vector2D<int> obj)
        {
        }

        /// <summary>
        /// Occurs when the window is loaded
        /// </summary>
        private void MyWindow_Load()
        {
            // Each device is initialized in turn; a failure, or an Init that fails, closes the
            // window before its update and render events run.
            if (!GraphicsDevice.Init(window))
            {
                window.Close();
                return;
            }
            if (!AudioDevice.Init())
            {
                window.Close();
                return;
            }
            if (!InputDevice.Init(window))
            {
                window.Close();
                return;
            }
            if (!Init())
            {
                window.Close();
            }
        }

        /// <summary>
        /// Occurs when the graphics device needs to draw
        /// </summary>
        private void MyWindow_Render(double obj)
        {
            GraphicsDevice.StartDraw();
            Draw();
            GraphicsDevice.EndDraw();
        }

        /// <summary>
        /// Occurs when the game should update
        /// </summary>
        private void MyWindow_Update(double obj)
        {
            // Close is requested but this update still runs Update once more before the window
            // shuts.
            if (RequestToQuit)
            {
                window.Close();
            }
            Update();
        }

        /// <summary>
        /// Initialize the game
        /// </summary>
        /// <returns>Whether initialization was successful or not</returns>
        public virtual bool Init()
        {
            // Returning false closes the window.
            return true;
        }

        /// <summary>
        /// Update the game
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Draw the game
        /// </summary>
        public virtual void Draw()
        {
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public virtual void Dispose()
        {
            // Graphics is released before audio and input; the texture and sound managers are not
            // disposed here.
            GraphicsDevice.Dispose();
            AudioDevice.Dispose();
            InputDevice.Dispose();
        }
    }
}
