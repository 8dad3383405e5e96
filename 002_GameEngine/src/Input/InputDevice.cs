/*
 * Reads keyboards, mice and one game controller through a Silk.NET input context and folds them
 * into a single InputState per call. Init creates the context from the window and puts the first
 * mouse in raw cursor mode; before Init, GetState returns an all-false state. GetState keeps the
 * last seen mouse position between calls so it can turn absolute positions into movement, and
 * ResetMouse clears that memory. Controller input is merged on top of keyboard and mouse values
 * with a logical OR, and it supplies look movement only when the mouse did not move.
 */
using GameEngine.Graphics;
using Silk.NET.Input;
using Silk.NET.Windowing;
using System.Numerics;

namespace GameEngine.Input
{
    public class InputDevice : IDisposable
    {
        private readonly GraphicsDevice graphicsDevice;

        /// <summary>
        /// Input context
        /// </summary>
        private IInputContext input;

        /// <summary>
        /// Position of the mouse on screen
        /// </summary>
        private Vector2 mousePosition;

        /// <summary>
        /// hasMouseInit stays false until GetState stores a first mouse position.
        /// hasChangedWindowModes is true at start and after ResetMouse, and while it is set
        /// GetState discards the next position change it sees.
        /// </summary>
        private bool hasMouseInit;
        private bool hasChangedWindowModes;

        /// <summary>
        /// Constructor
        /// </summary>
        public InputDevice(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            input = null;
            hasMouseInit = false;
            hasChangedWindowModes = true;
            mousePosition = new Vector2(0, 0);
        }

        /// <summary>
        /// Initialize the input device
        /// </summary>
        /// <returns>Whether initialization was successful or not</returns>
        public bool Init(IWindow window)
        {
            // A null context makes Init return false, which the Game load handler treats as a
            // failure and closes the window.
            input = window.CreateInput();
            if (input == null)
            {
                return false;
            }
            SetMouseMode(MouseMode.Gaming);
            return true;
        }

        /// <summary>
        /// Sets the mouse mode to be the given mode
        /// </summary>
        /// <param name="mouseMode">The new mouse mode</param>
        public void SetMouseMode(MouseMode mouseMode)
        {
            // Does nothing before Init or when no mouse is attached. Only the first mouse is
            // changed: Gaming gives a raw cursor and any other mode a hidden one.
            if (input == null) { return; }
            if (input.Mice.Count == 0) { return; }
            if (mouseMode == MouseMode.Gaming)
            {
                input.Mice[0].Cursor.CursorMode = CursorMode.Raw;
            }
            else
            {
                input.Mice[0].Cursor.CursorMode = CursorMode.Hidden;
            }
        }

        /// <summary>
        /// Retrieves the current states of all the input controls (keyboard, mouse)
        /// </summary>
        public InputState GetState()
        {
            InputState state = new InputState();

            if (input == null)
            {
                return state;
            }

            // Loop through all the keyboards (usually just 1), detect which keys are pressed
            for (int i = 0; i < input.Keyboards.Count; i++)
            {
                // Each keyboard assigns every key field outright, so with several keyboards the
                // values come from the last one in the list.
                var keyboard = input.Keyboards[i];
                state.ResolutionChange = keyboard.IsKeyPressed(Key.GraveAccent);
                state.Menu = keyboard.IsKeyPressed(Key.Escape);
                state.CloseProgram = keyboard.IsKeyPressed(Key.F12);
                state.Up = keyboard.IsKeyPressed(Key.W) || keyboard.IsKeyPressed(Key.Up);
                state.Down = keyboard.IsKeyPressed(Key.S) || keyboard.IsKeyPressed(Key.Down);
                state.StrafeLeft = keyboard.IsKeyPressed(Key.A);
                state.StrafeRight = keyboard.IsKeyPressed(Key.D);
                state.TurnLeft = keyboard.IsKeyPressed(Key.Left);
                state.TurnRight = keyboard.IsKeyPressed(Key.Right);
                state.Jump = keyboard.IsKeyPressed(Key.Space);
                state.Reload = keyboard.IsKeyPressed(Key.R);
                state.Use = keyboard.IsKeyPressed(Key.E);
                state.NextWeapon = keyboard.IsKeyPressed(Key.Equal);
                state.PreviousWeapon = keyboard.IsKeyPressed(Key.Minus);
                state.Weapon1 = keyboard.IsKeyPressed(Key.Number1);
                state.Weapon2 = keyboard.IsKeyPressed(Key.Number2);
                state.Weapon3 = keyboard.IsKeyPressed(Key.Number3);
                state.Weapon4 = keyboard.IsKeyPressed(Key.Number4);
                state.Weapon5 = keyboard.IsKeyPressed(Key.Number5);
                state.Weapon6 = keyboard.IsKeyPressed(Key.Number6);
                state.Weapon7 = keyboard.IsKeyPressed(Key.Number7);
                state.Weapon8 = keyboard.IsKeyPressed(Key.Number8);
                state.Weapon9 = keyboard.IsKeyPressed(Key.Number9);
            }

            // Loop through all the mice (usually just 1), detect where the mouse is and which buttons are pressed
            for (int i = 0; i < input.Mice.Count; i++)
            {
                var mouse = input.Mice[i];
                state.Shoot = mouse.IsButtonPressed(MouseButton.Left);
                // The right button can only turn Reload on, so a true value from the R key stays
                // in place.
                if (mouse.IsButtonPressed(MouseButton.Right))
                {
                    state.Reload = true;
                }

                // Are any of the mice scroll-wheels spinning
                for (int j = 0; j < mouse.ScrollWheels.Count; j++)
                {
                    var wheel = mouse.ScrollWheels[j];
                    // A positive wheel Y selects the previous weapon and a negative one the next;
                    // zero leaves both as the keyboard set them.
                    if (wheel.Y > 0)
                    {
                        state.PreviousWeapon = true;
                    }
                    else if (wheel.Y < 0)
                    {
                        state.NextWeapon = true;
                    }
                }

                // Has mouse moved
                Vector2 currentMousePosition = mouse.Position;
                // The first call after Init or ResetMouse stores the current position, so movement
                // is zero. After that, while hasChangedWindowModes is set, the first differing
                // position is also stored instead of reported, which absorbs that one jump.
                if (!hasMouseInit)
                {
                    mousePosition = currentMousePosition;
                    hasMouseInit = true;
                }
                else if (hasChangedWindowModes && currentMousePosition != mousePosition)
                {
                    hasChangedWindowModes = false;
                    mousePosition = currentMousePosition;
                }
                // Example: stored (100, 200) and current (110, 195) give movement (10, -5). Y here
                // is still in window coordinates and is not flipped.
                Vector2 movement = currentMousePosition - mousePosition;
                state.MouseMovement = movement;

                // Get the mouse position
                float mouseX = mouse.Position.X;
                if (mouseX < 0)
                {
                    mouseX = 0;
                }
                else if (mouseX > graphicsDevice.ScreenWidth)
                {
                    mouseX = graphicsDevice.ScreenWidth;
                }
                // Y is flipped to count up from the bottom of the screen and then clamped. With
                // ScreenHeight 600, a mouse Y of 100 becomes 500, and a Y of -20 becomes 620,
                // which is clamped to 600.
                float mouseY = graphicsDevice.ScreenHeight - mouse.Position.Y;
                if (mouseY < 0)
                {
                    mouseY = 0;
                }
                else if (mouseY > graphicsDevice.ScreenHeight)
                {
                    mouseY = graphicsDevice.ScreenHeight;
                }
                state.MousePosition = new Vector2(mouseX, mouseY);

                // This is stored for the next call's movement; with several mice, the last mouse's
                // position is the one kept.
                mousePosition = currentMousePosition;
            }

            // Are there any joysticks attached
            if (input.Joysticks.Count > 0)
            {
                // Only the first joystick is read, and only when its reported name matches
                // exactly; any other controller is ignored.
                var stick = input.Joysticks[0];

                // Is this a xbox controller connected thru bluetooth
                if (stick.Name == "Xbox Wireless Controller")
                {
                    // The left stick counts only beyond 0.3 either way: axis 1 below -0.3 is Up
                    // and above 0.3 is Down, and axis 0 gives strafing the same way.
                    float threshold = 0.3f;

                    // Get the left thumbstick's direction
                    state.Up = SetTrue(state.Up, stick.Axes[1].Position < -threshold);
                    state.Down = SetTrue(state.Down, stick.Axes[1].Position > threshold);
                    state.StrafeLeft = SetTrue(state.StrafeLeft, stick.Axes[0].Position < -threshold);
                    state.StrafeRight = SetTrue(state.StrafeRight, stick.Axes[0].Position > threshold);

                    // Get the right thumbstick's direction
                    if (state.MouseMovement.Length() == 0)
                    {
                        // The right stick is read only when the mouse reported no movement. Values
                        // strictly inside (-0.3, 0.3) are zeroed and the rest are scaled by 8, so
                        // 0.5 gives 4.0, 0.2 gives 0 and exactly -0.3 gives -2.4.
                        float deadzone = 0.3f;
                        float multiplier = 8.0f;
                        float changeX = stick.Axes[2].Position;
                        if (changeX > -deadzone && changeX < 0)
                        {
                            changeX = 0;
                        }
                        else if (changeX < deadzone && changeX > 0)
                        {
                            changeX = 0;
                        }
                        changeX *= multiplier;

                        float changeY = stick.Axes[3].Position;
                        if (changeY > -deadzone && changeY < 0)
                        {
                            changeY = 0;
                        }
                        else if (changeY < deadzone && changeY > 0)
                        {
                            changeY = 0;
                        }
                        changeY *= multiplier;
                        Vector2 mouseChange = new Vector2(changeX, changeY);
                        state.MouseMovement = mouseChange;
                        // MousePosition is shifted by the same amount and is not clamped again, so
                        // it can leave the screen range.
                        state.MousePosition += mouseChange;
                    }

                    state.Reload = SetTrue(state.Reload, stick.Buttons[3].Pressed);   // Y
                    state.Jump = SetTrue(state.Jump, stick.Buttons[0].Pressed);       // A
                    state.Use = SetTrue(state.Use, stick.Buttons[1].Pressed);         // B
                    state.Shoot = SetTrue(state.Shoot, stick.Axes[4].Position >= 0.8f);
                    state.Menu = SetTrue(state.Menu, stick.Buttons[11].Pressed);      // MENU
                    state.ResolutionChange = SetTrue(state.ResolutionChange, stick.Buttons[10].Pressed);    // VIEW
                    state.PreviousWeapon = SetTrue(state.PreviousWeapon, stick.Buttons[6].Pressed);       // LEFTBUMPER
                    state.NextWeapon = SetTrue(state.NextWeapon, stick.Buttons[7].Pressed);       // RIGHTBUMPER
                }
            }

            return state;
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            // Does nothing if Init never created a context.
            input?.Dispose();
        }

        /// <summary>
        /// Reset the mouse
        /// </summary>
        public void ResetMouse()
        {
            // The next GetState call reports zero movement, and the first position change after
            // that is absorbed as well.
            hasMouseInit = false;
            hasChangedWindowModes = true;
            mousePosition = new Vector2(0, 0);
        }

        /// <summary>
        /// Returns currentValue OR newValue, which lets controller input add to keyboard and mouse
        /// input without clearing it.
        /// </summary>
        private bool SetTrue(bool currentValue, bool newValue)
        {
            if (newValue)
            {
                return true;
            }
            if (currentValue)
            {
                return true;
            }
            return false;
        }
    }
}
