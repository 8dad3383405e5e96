/*
 * PauseScreen builds its controls once, in the constructor, and keeps them for every pause.
 * Activate switches the mouse to UI mode. Update moves focus among the three buttons by mouse or
 * keys and then passes input to every control, and Draw draws the controls in list order. The
 * buttons' Click events lead to Resume, SaveGame and MainMenu, which restart the shared input
 * cooldown on MyGame before acting. The screen leaves itself only by asking the game to activate
 * another screen.
 */
using FirstPersonShooter.Controls;
using FirstPersonShooter.Logic;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Screen
{
    /// <summary>
    /// Shown when the game is paused, with a title and the Resume, Save Game and Main Menu buttons.
    /// The level's music goes on playing.
    /// </summary>
    public class PauseScreen : IScreen
    {
        private readonly MyGame game;

        /// <summary>
        /// Every control in draw and update order: the title, the buttons, then the cursor.
        /// </summary>
        private IList<IControl> controls;
        /// <summary>
        /// The same buttons again, top to bottom, used only for focus handling.
        /// </summary>
        private IList<ButtonControl> buttons;

        public PauseScreen(MyGame game)
        {
            this.game = game;

            this.controls = new List<IControl>();
            this.buttons = new List<ButtonControl>();

            this.Init();
        }

        /// <summary>
        /// Y grows upward here, as on the other menu screens: each button is placed lower than the
        /// last by subtracting. The cursor's smaller layer draws it in front.
        /// </summary>
        private void Init()
        {
            var screenWidth = this.game.GraphicsDevice.ScreenWidth;
            var screenHeight = this.game.GraphicsDevice.ScreenHeight;
            // Integer division, so with an odd width the centre rounds down.
            var center = screenWidth / 2;

            var buttonWidth = 180;
            var buttonHeight = 48;
            var buttonPadding = 20;

            float layer = 0.5f;

            var titleCenterText = this.game.FontRenderer.RenderString("kongtext", "PAUSED", 40, 255, 255, 255);
            var titleCenterLabel = new LabelControl(
                game,
                titleCenterText,
                new Vector2(center - (titleCenterText.Width / 2), screenHeight - 96),
                layer
            );
            this.controls.Add(titleCenterLabel);

            // Worked example with screenHeight 720 and a title 40 high: the first button spans y
            // 488 down to 440, the second starts at 420 and the third at 352.
            var y = screenHeight - 96 - titleCenterText.Height - 96;
            var captions = new[] { "Resume", "Save Game", "Main Menu" };
            // Paired with captions by index, so both arrays must keep the same length and order.
            var actions = new ButtonControl.ClickEvent[] { this.Resume, this.SaveGame, this.MainMenu };
            for (int i = 0; i < captions.Length; i++)
            {
                // The second corner lies buttonHeight below the first, since y grows upward.
                var button = new ButtonControl(
                    game,
                    captions[i],
                    new Vector2(center - (buttonWidth / 2), y),
                    new Vector2(center + (buttonWidth / 2), y - buttonHeight),
                    layer
                );
                button.Click += actions[i];
                this.controls.Add(button);
                this.buttons.Add(button);
                y = y - buttonHeight - buttonPadding;
            }

            layer = 0.00001f;
            var mouseCursor = new MouseCursorControl(
                game,
                "graphics/ui/cursor.png",
                new Vector2(0.0f, 0.0f),
                layer
            );
            // Added last, so it is also drawn and updated after the buttons.
            this.controls.Add(mouseCursor);
        }

        public void Activate()
        {
            // Set on each activation, so the mouse is freed for the menu every time the screen is
            // shown.
            this.game.InputDevice.SetMouseMode(MouseMode.UI);
        }

        public void Deactivate()
        {

        }

        public void Draw()
        {
            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].Draw();
            }
        }

        public void Update(InputState inputState)
        {
            // Mouse focus is applied before keys, so an Up or Down press in the same update steps
            // from the button under the moving mouse.
            this.SelectBasedOnCursorIfMoved(inputState);

            if (this.game.CanDoCommonInput())
            {
                // Escape shares the cooldown with the game screen, so the key that paused does not
                // resume at once.
                if (inputState.Menu)
                {
                    this.Resume();
                    // Returning skips the controls' Update for this frame, so no pause control
                    // reacts after resuming.
                    return;
                }
                else if (inputState.Up)
                {
                    this.MoveCursor(-1);
                    // Restarting the cooldown makes a held key move the focus one button per
                    // cooldown rather than one per update.
                    this.game.ResetCommonInput();
                }
                else if (inputState.Down)
                {
                    this.MoveCursor(1);
                    this.game.ResetCommonInput();
                }
            }

            // Controls update after focus is settled, so they see this update's focus.
            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].Update(inputState);
            }
        }

        /// <summary>
        /// Focus follows the mouse only when the mouse actually moves.
        /// </summary>
        private void SelectBasedOnCursorIfMoved(InputState inputState)
        {
            if (inputState.MouseMovement.X == 0 && inputState.MouseMovement.Y == 0)
            {
                return;
            }

            // If several buttons contained the cursor, the last one in the list would end up
            // focused.
            for (int i = 0; i < this.buttons.Count; i++)
            {
                if (this.buttons[i].ContainsPosition(inputState.MousePosition))
                {
                    var focusedButton = this.buttons.Where(x => x.IsFocused).FirstOrDefault();
                    if (focusedButton != null)
                    {
                        // Any focused button is cleared first, so at most one button is focused.
                        // Moving onto empty space leaves the focus where it was.
                        focusedButton.IsFocused = false;
                    }

                    this.buttons[i].IsFocused = true;
                }
            }
        }

        /// <summary>
        /// Moves the focus by c buttons, wrapping around both ends.
        /// </summary>
        private void MoveCursor(int c)
        {
            var currentButton = this.buttons.Where(x => x.IsFocused).FirstOrDefault();

            // With nothing focused, index -1 makes Down select the first button and Up (-2, below
            // 0) select the last.
            int index = -1;
            if (currentButton != null)
            {
                index = this.buttons.IndexOf(currentButton);
            }

            index = index + c;

            // Stepping past an end lands on the far end rather than wrapping by remainder. Only
            // steps of 1 and -1 are passed here, and for those the two agree.
            if (index < 0)
            {
                index = this.buttons.Count - 1;
            }
            else if (index >= this.buttons.Count)
            {
                index = 0;
            }

            if (currentButton != null)
            {
                currentButton.IsFocused = false;
            }

            // Init always adds three buttons, so the index is in range.
            this.buttons[index].IsFocused = true;
        }

        private void Resume()
        {
            // The cooldown restarts before switching, so the press that chose Resume is not taken
            // again at once by the game screen.
            this.game.ResetCommonInput();
            this.game.ActivateScreen(ScreenTypes.Game);
        }

        private void SaveGame()
        {
            this.game.ResetCommonInput();
            // Saving leaves the pause screen shown; a new GameStateManager is made on each click.
            new GameStateManager(this.game).Save();
        }

        private void MainMenu()
        {
            this.game.ResetCommonInput();
            this.game.ActivateScreen(ScreenTypes.MainMenu);
        }
    }
}
