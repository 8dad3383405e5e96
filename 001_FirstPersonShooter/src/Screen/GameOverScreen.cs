/*
 * Builds and shows the game-over screen once, in the constructor: a full-screen background, a
 * centred title and message, a Main Menu button and a mouse cursor. Draw and Update walk the
 * controls list in order. The separate buttons list holds only focusable buttons, so mouse hover
 * and Up/Down keys can move focus among them. Up/Down presses use the game's shared input
 * throttle. Activation switches the mouse to UI mode and swaps the background music for the
 * game-over track.
 */
using FirstPersonShooter.Controls;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Screen
{
    public class GameOverScreen : IScreen
    {
        private readonly MyGame game;

        /// <summary>
        /// Every control, in the order they are drawn and updated.
        /// </summary>
        private IList<IControl> controls;
        /// <summary>
        /// The subset of controls that can take focus; MoveCursor indexes into this list.
        /// </summary>
        private IList<ButtonControl> buttons;

        public GameOverScreen(MyGame game)
        {
            this.game = game;

            this.controls = new List<IControl>();
            this.buttons = new List<ButtonControl>();

            this.Init();
        }

        private void Init()
        {
            var screenWidth = this.game.GraphicsDevice.ScreenWidth;
            var screenHeight = this.game.GraphicsDevice.ScreenHeight;
            // Horizontal centre used to centre the text and the button; for example, 640 on a
            // 1280-wide screen.
            var center = screenWidth / 2;

            var buttonWidth = 180;
            var buttonHeight = 48;

            int x = 0;
            int y = 0;
            int x2 = 0;
            int y2 = 0;

            float layer = 0.9f;

            // The first corner takes the larger y and the second the smaller, spanning the whole
            // screen. Every control below passes its corners in that order.
            x = 0;
            y = screenHeight;
            x2 = screenWidth;
            y2 = 0;
            var layoutImage = new ImageControl(
                game,
                "graphics/ui/gameover-background.png",
                new Vector2(x, y),
                new Vector2(x2, y2),
                layer
            );
            this.controls.Add(layoutImage);

            layer = 0.5f;

            var titleCenterText = this.game.FontRenderer.RenderString("kongtext", "GAME OVER", 40, 255, 255, 255);
            // Centres the rendered text by starting half its pixel width left of the centre.
            x = center - (titleCenterText.Width / 2);
            y = screenHeight - 96;

            var titleCenterLabel = new LabelControl(
                game,
                titleCenterText,
                new Vector2(x, y),
                layer
            );
            this.controls.Add(titleCenterLabel);

            var deathCenterText = this.game.FontRenderer.RenderString("kongtext", "You Died!", 24, 255, 255, 255);
            x = center - (deathCenterText.Width / 2);
            // Places the message below the title, offset by the title's rendered height plus a
            // 32-pixel gap.
            y = screenHeight - 96 - titleCenterText.Height - 32;

            var deathCenterLabel = new LabelControl(
                game,
                deathCenterText,
                new Vector2(x, y),
                layer
            );
            this.controls.Add(deathCenterLabel);

            // The button's top sits 96 pixels below the message's lower edge. Each offset builds
            // on the one above, so the column keeps its spacing whatever heights the font renders.
            var buttonY = screenHeight - 96 - titleCenterText.Height - 32 - deathCenterText.Height - 96;

            // The button is 180 wide and centred, and 48 tall.
            x = center - (buttonWidth / 2);
            y = buttonY;
            // On a 1280-wide screen the button spans x from 550 to 730.
            x2 = center + (buttonWidth / 2);
            y2 = y - buttonHeight;
            var mainMenu = new ButtonControl(
                game,
                "Main Menu",
                new Vector2(x, y),
                new Vector2(x2, y2),
                layer
            );
            // Click is wired to MainMenu. The button goes into both lists, so it is drawn and
            // updated and can also take focus.
            mainMenu.Click += this.MainMenu;
            this.controls.Add(mainMenu);
            this.buttons.Add(mainMenu);

            // The cursor gets the smallest layer value of any control here and is added last.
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
        /// Runs on every activation: it sets UI mouse mode for the cursor, and stops the running
        /// track before the game-over song replaces it.
        /// </summary>
        public void Activate()
        {
            this.game.InputDevice.SetMouseMode(MouseMode.UI);

            this.game.StopBackgroundMusic();
            this.game.BackgroundMusic = game.SoundManager.GetSoundByName("songs/game-over.wav");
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
            // Mouse focus is handled before keys, so an Up/Down press in the same tick decides the
            // final focus.
            this.SelectBasedOnCursorIfMoved(inputState);

            if (this.game.CanDoCommonInput())
            {
                // Up is checked first, so it wins when both keys are held. Either key consumes the
                // shared throttle.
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

            // Controls update only after focus has been settled for this tick.
            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].Update(inputState);
            }
        }

        private void SelectBasedOnCursorIfMoved(InputState inputState)
        {
            // Only a moving mouse changes focus, so a cursor resting over a button doesn't
            // override keyboard focus on every tick.
            var hasMoved = false;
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
                    // If several buttons contain the point, the last matching one in the list ends
                    // up focused, since each match clears the previous focus.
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

        /// <summary>
        /// Moves focus by c places with wrap-around. With nothing focused the start index is -1, so
        /// Down (1) lands on the first button and Up (-1) gives -2, which wraps to the last. With
        /// three buttons and the third focused, Down gives 3, which wraps to 0.
        /// </summary>
        private void MoveCursor(int c)
        {
            var currentButton = this.buttons.Where(x => x.IsFocused).FirstOrDefault();

            int index = -1;
            if (currentButton != null)
            {
                index = this.buttons.IndexOf(currentButton);
            }

            index = index + c;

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

            // This screen has only one button, so every move focuses it.
            this.buttons[index].IsFocused = true;
        }

        private void MainMenu()
        {
            // Resetting before the switch makes the main menu wait ten updates before acting on
            // keys that may still be held.
            this.game.ResetCommonInput();
            this.game.ActivateScreen(ScreenTypes.MainMenu);
        }
    }
}
