// Stand-in for Silk.NET.Input, which NuGet does not serve here: only the members that the
// engine's InputDevice calls, reading the keyboard, mouse and joysticks from GLFW 3 (Glfw.cs).
using System.Numerics;
using System.Runtime.InteropServices;
using Silk.NET.Windowing;

namespace Silk.NET.Input
{
    /// <summary>The keys InputDevice reads, numbered as GLFW numbers them.</summary>
    public enum Key
    {
        /// <summary>
        /// Only these keys exist in this stub; Silk.NET's Key enum names every key, with the same
        /// GLFW numbers.
        /// </summary>
        Space = 32,
        Minus = 45,
        Number1 = 49, Number2, Number3, Number4, Number5, Number6, Number7, Number8, Number9,
        Equal = 61,
        A = 65, D = 68, E = 69, R = 82, S = 83, W = 87,
        GraveAccent = 96,
        Escape = 256,
        Right = 262, Left = 263, Down = 264, Up = 265,
        F12 = 301
    }

    public enum MouseButton
    {
        Left = 0,
        Right = 1
    }

    public enum CursorMode
    {
        /// <summary>
        /// Silk.NET's CursorMode also has Disabled; this stub offers only these three modes.
        /// </summary>
        Normal,
        Hidden,
        Raw
    }

    public struct ScrollWheel
    {
        public float X;
        public float Y;
    }

    public struct Axis
    {
        /// <summary>
        /// Silk.NET's Axis also carries its Index; this one holds only Position.
        /// </summary>
        public float Position;
    }

    public struct Button
    {
        /// <summary>
        /// Silk.NET's Button also carries its Index and Name; this one holds only Pressed.
        /// </summary>
        public bool Pressed;
    }

    public interface IInputContext : IDisposable
    {
        IReadOnlyList<Keyboard> Keyboards { get; }
        IReadOnlyList<Mouse> Mice { get; }
        IReadOnlyList<Joystick> Joysticks { get; }
    }

    public static class InputWindowExtensions
    {
        public static IInputContext CreateInput(this IWindow window)
        {
            return new GlfwInputContext((GlfwWindow)window);
        }
    }

    internal sealed class GlfwInputContext : IInputContext
    {
        public IReadOnlyList<Keyboard> Keyboards { get; }
        public IReadOnlyList<Mouse> Mice { get; }

        /// <summary>The joysticks GLFW finds connected now.</summary>
        public IReadOnlyList<Joystick> Joysticks =>
            Enumerable.Range(0, 16).Where(id => Glfw.JoystickPresent(id) != 0).Select(id => new Joystick(id)).ToList();

        public GlfwInputContext(GlfwWindow window)
        {
            Keyboards = new[] { new Keyboard(window) };
            Mice = new[] { new Mouse(window) };
        }

        /// <summary>Unhooks the mice from the window; the window itself stays open.</summary>
        public void Dispose()
        {
            foreach (Mouse mouse in Mice) { mouse.Unhook(); }
        }
    }

    public sealed class Keyboard
    {
        private readonly GlfwWindow window;

        internal Keyboard(GlfwWindow window)
        {
            this.window = window;
        }

        public bool IsKeyPressed(Key key) => Glfw.GetKey(window.Handle, (int)key) == 1;
    }

    public sealed class Mouse
    {
        private readonly GlfwWindow window;
        private readonly ScrollWheel[] wheels = new ScrollWheel[1];
        private readonly Glfw.ScrollCallback scrollCallback;

        internal Mouse(GlfwWindow window)
        {
            this.window = window;
            Cursor = new Cursor(window);
            // The wheel's movement is summed between updates and cleared after each one.
            scrollCallback = (handle, x, y) =>
            {
                wheels[0].X += (float)x;
                wheels[0].Y += (float)y;
            };
            Glfw.SetScrollCallback(window.Handle, scrollCallback);
            window.Updated += ClearWheel;
        }

        private void ClearWheel() => wheels[0] = new ScrollWheel();

        internal void Unhook()
        {
            Glfw.SetScrollCallback(window.Handle, null!);
            window.Updated -= ClearWheel;
        }

        public Cursor Cursor { get; }

        /// <summary>The wheel's movement since the last update.</summary>
        public IReadOnlyList<ScrollWheel> ScrollWheels => wheels;

        public Vector2 Position
        {
            get
            {
                Glfw.GetCursorPos(window.Handle, out double x, out double y);
                return new Vector2((float)x, (float)y);
            }
        }

        public bool IsButtonPressed(MouseButton button) => Glfw.GetMouseButton(window.Handle, (int)button) == 1;
    }

    public sealed class Cursor
    {
        private readonly GlfwWindow window;
        private CursorMode cursorMode;

        internal Cursor(GlfwWindow window)
        {
            this.window = window;
        }

        /// <summary>Raw captures the mouse for looking around; Hidden hides it over the window.</summary>
        public CursorMode CursorMode
        {
            get { return cursorMode; }
            set
            {
                cursorMode = value;
                if (value == CursorMode.Raw)
                {
                    Glfw.SetInputMode(window.Handle, Glfw.Cursor, Glfw.CursorDisabled);
                    if (Glfw.RawMouseMotionSupported() != 0)
                    {
                        Glfw.SetInputMode(window.Handle, Glfw.RawMouseMotion, 1);
                    }
                }
                else
                {
                    Glfw.SetInputMode(window.Handle, Glfw.Cursor, value == CursorMode.Hidden ? Glfw.CursorHidden : Glfw.CursorNormal);
                }
            }
        }
    }

    public sealed unsafe class Joystick
    {
        private readonly int id;

        internal Joystick(int id)
        {
            this.id = id;
        }

        public string Name => Marshal.PtrToStringUTF8(Glfw.GetJoystickName(id)) ?? string.Empty;

        public IReadOnlyList<Axis> Axes
        {
            get
            {
                float* values = Glfw.GetJoystickAxes(id, out int count);
                Axis[] axes = new Axis[count];
                for (int i = 0; i < count; i++) { axes[i].Position = values[i]; }
                return axes;
            }
        }

        public IReadOnlyList<Button> Buttons
        {
            get
            {
                byte* values = Glfw.GetJoystickButtons(id, out int count);
                Button[] buttons = new Button[count];
                for (int i = 0; i < count; i++) { buttons[i].Pressed = values[i] == 1; }
                return buttons;
            }
        }
    }
}
