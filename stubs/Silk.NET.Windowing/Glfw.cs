// Stand-in for Silk.NET's windowing and input, which NuGet does not serve here: the GLFW 3
// calls that Window and the input context hand their work on to (Debian's libglfw3).
using System.Runtime.InteropServices;

namespace Silk.NET.Windowing
{
    internal static unsafe class Glfw
    {
        /// <summary>
        /// Only the Linux library name is given, so this stub cannot load GLFW on other systems;
        /// Silk.NET ships and loads its own GLFW builds for Windows, macOS and Linux.
        /// </summary>
        private const string Library = "libglfw.so.3";

        public const int DepthBits = 0x00021005;
        public const int Cursor = 0x00033001;
        public const int CursorNormal = 0x00034001;
        public const int CursorHidden = 0x00034002;
        public const int CursorDisabled = 0x00034003;
        public const int RawMouseMotion = 0x00033005;

        [StructLayout(LayoutKind.Sequential)]
        public struct VideoMode
        {
            public int Width, Height, RedBits, GreenBits, BlueBits, RefreshRate;
        }

        public delegate void SizeCallback(IntPtr window, int width, int height);
        public delegate void ScrollCallback(IntPtr window, double x, double y);

        [DllImport(Library, EntryPoint = "glfwInit")] public static extern int Init();
        [DllImport(Library, EntryPoint = "glfwTerminate")] public static extern void Terminate();
        [DllImport(Library, EntryPoint = "glfwWindowHint")] public static extern void WindowHint(int hint, int value);
        [DllImport(Library, EntryPoint = "glfwCreateWindow")] public static extern IntPtr CreateWindow(int width, int height, [MarshalAs(UnmanagedType.LPUTF8Str)] string title, IntPtr monitor, IntPtr share);
        [DllImport(Library, EntryPoint = "glfwDestroyWindow")] public static extern void DestroyWindow(IntPtr window);
        [DllImport(Library, EntryPoint = "glfwMakeContextCurrent")] public static extern void MakeContextCurrent(IntPtr window);
        [DllImport(Library, EntryPoint = "glfwGetCurrentContext")] public static extern IntPtr GetCurrentContext();
        [DllImport(Library, EntryPoint = "glfwGetProcAddress")] public static extern IntPtr GetProcAddress([MarshalAs(UnmanagedType.LPUTF8Str)] string name);
        [DllImport(Library, EntryPoint = "glfwSwapBuffers")] public static extern void SwapBuffers(IntPtr window);
        [DllImport(Library, EntryPoint = "glfwSwapInterval")] public static extern void SwapInterval(int interval);
        [DllImport(Library, EntryPoint = "glfwPollEvents")] public static extern void PollEvents();
        [DllImport(Library, EntryPoint = "glfwGetTime")] public static extern double GetTime();
        [DllImport(Library, EntryPoint = "glfwWindowShouldClose")] public static extern int WindowShouldClose(IntPtr window);
        [DllImport(Library, EntryPoint = "glfwSetWindowShouldClose")] public static extern void SetWindowShouldClose(IntPtr window, int value);
        [DllImport(Library, EntryPoint = "glfwGetWindowSize")] public static extern void GetWindowSize(IntPtr window, out int width, out int height);
        [DllImport(Library, EntryPoint = "glfwGetFramebufferSize")] public static extern void GetFramebufferSize(IntPtr window, out int width, out int height);
        [DllImport(Library, EntryPoint = "glfwSetFramebufferSizeCallback")] public static extern IntPtr SetFramebufferSizeCallback(IntPtr window, SizeCallback callback);
        [DllImport(Library, EntryPoint = "glfwGetPrimaryMonitor")] public static extern IntPtr GetPrimaryMonitor();
        [DllImport(Library, EntryPoint = "glfwGetVideoMode")] public static extern VideoMode* GetVideoMode(IntPtr monitor);
        [DllImport(Library, EntryPoint = "glfwSetWindowMonitor")] public static extern void SetWindowMonitor(IntPtr window, IntPtr monitor, int x, int y, int width, int height, int refreshRate);
        [DllImport(Library, EntryPoint = "glfwGetKey")] public static extern int GetKey(IntPtr window, int key);
        [DllImport(Library, EntryPoint = "glfwGetMouseButton")] public static extern int GetMouseButton(IntPtr window, int button);
        [DllImport(Library, EntryPoint = "glfwGetCursorPos")] public static extern void GetCursorPos(IntPtr window, out double x, out double y);
        [DllImport(Library, EntryPoint = "glfwSetInputMode")] public static extern void SetInputMode(IntPtr window, int mode, int value);
        [DllImport(Library, EntryPoint = "glfwRawMouseMotionSupported")] public static extern int RawMouseMotionSupported();
        [DllImport(Library, EntryPoint = "glfwSetScrollCallback")] public static extern IntPtr SetScrollCallback(IntPtr window, ScrollCallback callback);
        [DllImport(Library, EntryPoint = "glfwJoystickPresent")] public static extern int JoystickPresent(int joystick);
        [DllImport(Library, EntryPoint = "glfwGetJoystickName")] public static extern IntPtr GetJoystickName(int joystick);
        [DllImport(Library, EntryPoint = "glfwGetJoystickAxes")] public static extern float* GetJoystickAxes(int joystick, out int count);
        [DllImport(Library, EntryPoint = "glfwGetJoystickButtons")] public static extern byte* GetJoystickButtons(int joystick, out int count);
    }
}
