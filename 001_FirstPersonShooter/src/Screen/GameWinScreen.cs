/*
 * Shows the victory screen: a background, a "YOU WIN!" title, a label that reveals the victory
 * text one character at a time, a Main Menu button in the lower-right corner and a mouse cursor,
 * all built in the constructor. Each Update advances the text, then moves button focus by mouse
 * movement or throttled Up/Down keys, and then updates every control. Activation puts the mouse in
 * UI mode and swaps the background music for the win track.
 */
using FirstPersonShooter.Controls;
using GameEngine.Graphics;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Screen
{
    public class GameWinScreen : IScreen
    {
        private readonly MyGame game;

        /// <summary>
        /// All controls in draw and update order; the background is first and the cursor last.
        /// </summary>
        private IList<IControl> controls;
        /// <summary>
        /// Focusable subset of controls, used by hover selection and MoveCursor.
        /// </summary>
        private IList<ButtonControl> buttons;

        /// <summary>
        /// Assigned in Init and re-rendered by UpdateRollingText as the text is revealed.
        /// </summary>
        private LabelControl rollingTextLabel = null;

        private string victoryText;
        /// <summary>
        /// How many characters of victoryText are currently shown.
        /// </summary>
        private int currentCharacterIndex;
        /// <summary>
        /// Updates counted since the last reveal; it goes back to 0 after each one.
        /// </summary>
        private int ticksSinceLastTextUpdate;

        public GameWinScreen(MyGame game)
        {
            this.game = game;

            this.controls = new List<IControl>();
            this.buttons = new List<ButtonControl>();

            // The text must exist before Init, since the counters below index into it from the
            // first Update.
            this.victoryText = this.CreateVictoryText();
            this.currentCharacterIndex = 0;
            this.ticksSinceLastTextUpdate = 0;

            this.Init();
        }

        private string CreateVictoryText()
        {
            // Built as one string with line breaks; its Length is the end point of the reveal.
            var victoryText = "";
            victoryText = victoryText + "You beat the aliens!\n";
            victoryText = victoryText + "\n";
            victoryText = victoryText + "After finding the portal to the alien\n";
            victoryText = victoryText + "home world in the nearby military base,\n";
            victoryText = victoryText + "you fought through their defenses to\n";
            victoryText = victoryText + "find their leader.\n";
            victoryText = victoryText + "\n";
            victoryText = victoryText + "They were no match for you!\n";
            victoryText = victoryText + "\n";
            victoryText = victoryText + "The earth is safe and you can rest easy!\n";

            return victoryText;
        }

        private void Init()
        {
            var screenWidth = this.game.GraphicsDevice.ScreenWidth;
            var screenHeight = this.game.GraphicsDevice.ScreenHeight;
            var center = screenWidth / 2;

            var buttonWidth = 180;
            var buttonHeight = 48;

            int x = 0;
            int y = 0;
            int x2 = 0;
            int y2 = 0;

            float layer = 0.9f;

            x = 0;
            // Corners go from (0, screenHeight) to (screenWidth, 0), covering the full screen with
            // the larger y first.
            y = screenHeight;
            x2 = screenWidth;
            y2 = 0;
            var layoutImage = new ImageControl(
                game,
                "graphics/ui/gamewin-background.png",
                new Vector2(x, y),
                new Vector2(x2, y2),
                layer
            );
            this.controls.Add(layoutImage);

            layer = 0.5f;

            var titleCenterText = this.game.FontRenderer.RenderString("kongtext", "YOU WIN!", 40, 255, 255, 255);
            // Centred horizontally: on a 1280-wide screen, a title 320 pixels wide would start at
            // x = 480.
            x = center - (titleCenterText.Width / 2);
            y = screenHeight - 56;

            var titleCenterLabel = new LabelControl(
                game,
                titleCenterText,
                new Vector2(x, y),
                layer
            );
            this.controls.Add(titleCenterLabel);

            // An empty rendering gives the label something to hold before the first character
            // appears.
            var startingText = this.game.FontRenderer.RenderString("kongtext", "", 24, 255, 255, 255);
            x = 32;
            // Starts 32 pixels from the left edge, below the title by its height plus 128 from
            // screenHeight.
            y = screenHeight - 96 - titleCenterText.Height - 32;

            this.rollingTextLabel = new LabelControl(
                game,
                startingText,
                new Vector2(x, y),
                layer
            );
            this.controls.Add(this.rollingTextLabel);

            // Lower-right button 32 pixels in from the edges: on a 1280-wide screen it spans x
            // 1068 to 1248 and y 80 to 32.
            x = screenWidth - buttonWidth - 32;
            y = buttonHeight + 32;
            x2 = screenWidth - 32;
            y2 = y - buttonHeight;
            var mainMenu = new ButtonControl(
                game,
                "Main Menu",
                new Vector2(x, y),
                new Vector2(x2, y2),
                layer
            );
            // Added to both lists so the button is drawn and updated and can also take focus.
            mainMenu.Click += this.MainMenu;
            this.controls.Add(mainMenu);
            this.buttons.Add(mainMenu);

            // The smallest layer value here goes to the cursor, which is added last.
            layer = 0.00001f;
            var mouseCursor = new MouseCursorControl(
                game,
                "graphics/ui/cursor.png",
                new Vector2(0.0f, 0.0f),
                layer
            );
            this.controls.Add(mouseCursor);

        }

        /// <summary>
        /// Called each time the game is won. The music swap stops the gameplay track before
        /// assigning the win song.
        /// </summary>
        public void Activate()
        {
            this.game.InputDevice.SetMouseMode(MouseMode.UI);

            this.game.StopBackgroundMusic();
            this.game.BackgroundMusic = game.SoundManager.GetSoundByName("songs/game-win.wav");
            // The reveal counters are not reset on activation, and the instance is cached, so a
            // second win shows the full text at once.
            this.game.PlayBackgroundMusic();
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
            // Runs every Update before input, so the reveal continues at the same pace while the
            // player moves focus.
            this.UpdateRollingText();

            this.SelectBasedOnCursorIfMoved(inputState);

            if (this.game.CanDoCommonInput())
            {
                if (inputState.Up)
                {
                    this.MoveCursor(-1);
                    this.game.ResetCommonInput();
                }
                else if (inputState.Down)
                {
                    this.MoveCursor(1);
                    this.game.ResetCommonInput();
                }
            }

            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].Update(inputState);
            }
        }

        private void UpdateRollingText()
        {
            // With a wait of 2, a character is revealed on every second Update: the counter
            // reaches 2, a reveal happens, and it drops back to 0.
            var updateTicksWait = 2;
            this.ticksSinceLastTextUpdate = this.ticksSinceLastTextUpdate + 1;

            if (this.ticksSinceLastTextUpdate < updateTicksWait)
            {
                return;
            }

            // Stops once every character is shown; the label then keeps the complete text.
            if (this.currentCharacterIndex >= this.victoryText.Length)
            {
                return;
            }

            if (this.rollingTextLabel == null)
            {
                return;
            }

            this.currentCharacterIndex = this.currentCharacterIndex + 1;
            // Re-renders the whole prefix up to the new index; for index 5 the first five
            // characters are drawn.
            var subtext = this.victoryText.Substring(0, this.currentCharacterIndex);
            var startingText = this.game.FontRenderer.RenderString("kongtext", subtext, 24, 255, 255, 255);

            this.rollingTextLabel.SetRenderedText(startingText);

            this.ticksSinceLastTextUpdate = 0;
        }

        private void SelectBasedOnCursorIfMoved(InputState inputState)
        {
            var hasMoved = false;
            // Any non-zero mouse delta on either axis counts as movement.
            if (inputState.MouseMovement.X != 0)
            {
                hasMoved = true;
            }
            else if (inputState.MouseMovement.Y != 0)
            {
                hasMoved = true;
            }

            if (hasMoved)
            {
                for (int i = 0; i < this.buttons.Count; i++)
                {
                    // Focus follows the cursor only when it is inside a button; moving over empty
                    // space leaves the current focus as it is.
                    if (this.buttons[i].ContainsPosition(inputState.MousePosition))
                    {
                        var focusedButton = this.buttons.Where(x => x.IsFocused).FirstOrDefault();
                        if (focusedButton != null)
                        {
                            focusedButton.IsFocused = false;
                        }

                        this.buttons[i].IsFocused = true;
                    }
                }
            }
        }

        private void MoveCursor(int c)
        {
            // Finds the focused button, if any. With none focused the index starts at -1, so Down
            // goes to 0 and Up wraps to the last.
            var currentButton = this.buttons.Where(x => x.IsFocused).FirstOrDefault();

            int index = -1;
            if (currentButton != null)
            {
                index = this.buttons.IndexOf(currentButton);
            }

            index = index + c;

            // Out-of-range indexes wrap to the other end of the list instead of stopping at it.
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

            // Only one button exists here, so every move focuses Main Menu.
            this.buttons[index].IsFocused = true;
        }

        private void MainMenu()
        {
            // Resetting the shared counter makes the main menu ignore keys for the next ten
            // updates after the switch.
            this.game.ResetCommonInput();
            this.game.ActivateScreen(ScreenTypes.MainMenu);
        }
    }
}
