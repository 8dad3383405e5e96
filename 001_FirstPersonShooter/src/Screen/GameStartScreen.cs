/*
 * Shows the prologue before a new game: a background, a title, a label that reveals the intro one
 * character at a time, a Start button in the lower-right corner and a mouse cursor. All of these
 * are laid out once in the constructor. Each Update first advances the rolling text, then updates
 * button focus from mouse movement and throttled Up/Down keys, then updates every control. Start
 * builds a fresh GameState through GameStateManager, stores it on the game and switches to the
 * game screen.
 */
using FirstPersonShooter.Controls;
using GameEngine.Graphics;
using GameEngine.Input;
using FirstPersonShooter.Logic;
using System.Numerics;

namespace FirstPersonShooter.Screen
{
    public class GameStartScreen : IScreen
    {
        private readonly MyGame game;
        private readonly GameStateManager gameStateManager;

        private IList<IControl> controls;
        private IList<ButtonControl> buttons;

        /// <summary>
        /// Assigned in Init. UpdateRollingText replaces its rendered text each time a character is
        /// revealed.
        /// </summary>
        private LabelControl rollingTextLabel = null;

        private string introText;
        /// <summary>
        /// Number of intro characters shown so far; 0 shows none, and introText.Length shows all.
        /// </summary>
        private int currentCharacterIndex;
        /// <summary>
        /// Updates since the last character was revealed.
        /// </summary>
        private int ticksSinceLastTextUpdate;

        public GameStartScreen(MyGame game)
        {
            this.game = game;
            this.gameStateManager = new GameStateManager(this.game);

            this.controls = new List<IControl>();
            this.buttons = new List<ButtonControl>();

            // The text is built before Init, and both counters start at zero, so the first
            // character appears on the second Update.
            this.introText = this.CreateIntroText();
            this.currentCharacterIndex = 0;
            this.ticksSinceLastTextUpdate = 0;

            this.Init();
        }

        private string CreateIntroText()
        {
            var introText = "";
            introText = introText + "The year is 2035. You live in a small\n";
            introText = introText + "town after retiring from the military.\n";
            introText = introText + "It's been a quiet peaceful life...\n";
            introText = introText + "\n";
            introText = introText + "until one day...\n";
            introText = introText + "all hell breaks loose!\n";
            introText = introText + "\n";
            introText = introText + "Find the source of the disturbance\n";
            introText = introText + "and destroy it!";

            return introText;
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
            y = screenHeight;
            x2 = screenWidth;
            y2 = 0;
            var layoutImage = new ImageControl(
                game,
                "graphics/ui/gamestart-background.png",
                new Vector2(x, y),
                new Vector2(x2, y2),
                layer
            );
            this.controls.Add(layoutImage);

            layer = 0.5f;

            var titleCenterText = this.game.FontRenderer.RenderString("kongtext", "Prologue", 40, 255, 255, 255);
            x = center - (titleCenterText.Width / 2);
            // The title sits 56 pixels below screenHeight, centred the same way as other labels.
            y = screenHeight - 56;

            var titleCenterLabel = new LabelControl(
                game,
                titleCenterText,
                new Vector2(x, y),
                layer
            );
            this.controls.Add(titleCenterLabel);

            // The label starts from an empty rendered string, so it exists before any character is
            // revealed.
            var startingText = this.game.FontRenderer.RenderString("kongtext", "", 24, 255, 255, 255);
            x = 32;
            // The rolling text starts 32 pixels from the left, 128 pixels plus the title's height
            // below screenHeight.
            y = screenHeight - 96 - titleCenterText.Height - 32;

            this.rollingTextLabel = new LabelControl(
                game,
                startingText,
                new Vector2(x, y),
                layer
            );
            this.controls.Add(this.rollingTextLabel);

            // The button sits 32 pixels in from the right and bottom edges. On a 1280-wide screen
            // x runs from 1068 to 1248, and y from 80 down to 32.
            x = screenWidth - buttonWidth - 32;
            y = buttonHeight + 32;
            x2 = screenWidth - 32;
            y2 = y - buttonHeight;
            var startNewGame = new ButtonControl(
                game,
                "Start",
                new Vector2(x, y),
                new Vector2(x2, y2),
                layer
            );
            startNewGame.Click += this.NewGame;
            this.controls.Add(startNewGame);
            this.buttons.Add(startNewGame);

            // The cursor gets the smallest layer value and is added after every other control.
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
        /// Neither the reveal index nor the tick count is reset here, and MyGame reuses this screen
        /// instance. A later visit therefore shows the text already complete.
        /// </summary>
        public void Activate()
        {
            this.game.InputDevice.SetMouseMode(MouseMode.UI);

            this.game.StopBackgroundMusic();
            this.game.BackgroundMusic = game.SoundManager.GetSoundByName("songs/game-start.wav");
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
            // The text advances before any input handling, once per Update regardless of input.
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
            // Reveals one character every 2 updates. The counter goes 1 (return), then 2 (reveal
            // and reset to 0), then 1, 2 and so on. The whole text therefore takes twice its
            // Length in updates.
            var updateTicksWait = 2;
            this.ticksSinceLastTextUpdate = this.ticksSinceLastTextUpdate + 1;

            if (this.ticksSinceLastTextUpdate < updateTicksWait)
            {
                return;
            }

            // Once the text is fully shown the label keeps its last rendering. The tick counter
            // still climbs, but nothing else changes.
            if (this.currentCharacterIndex >= this.introText.Length)
            {
                return;
            }

            if (this.rollingTextLabel == null)
            {
                return;
            }

            this.currentCharacterIndex = this.currentCharacterIndex + 1;
            // The whole prefix is re-rendered each time rather than one glyph appended; at index 3
            // the first three characters are rendered.
            var subtext = this.introText.Substring(0, this.currentCharacterIndex);
            var startingText = this.game.FontRenderer.RenderString("kongtext", subtext, 24, 255, 255, 255);

            this.rollingTextLabel.SetRenderedText(startingText);

            this.ticksSinceLastTextUpdate = 0;
        }

        private void SelectBasedOnCursorIfMoved(InputState inputState)
        {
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
                    if (this.buttons[i].ContainsPosition(inputState.MousePosition))
                    {
                        // Clears whichever button had focus, so at most one button is focused
                        // after a match.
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
            // Wraps focus the same way as the other menus: with nothing focused, Down gives index
            // 0 and Up wraps to the last button.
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

            // With only the Start button in the list, any Up or Down press focuses it.
            this.buttons[index].IsFocused = true;
        }

        private void NewGame()
        {
            // Each press builds a new state, so starting again replaces any previous
            // ActiveGameState.
            var gameStateManager = new GameStateManager(this.game);
            var gameState = gameStateManager.CreateNew();

            // If CreateNew returns null, the screen stays active and ActiveGameState keeps its old
            // value.
            if (gameState != null)
            {
                this.game.ActiveGameState = gameState;
                this.game.ActivateScreen(ScreenTypes.Game);
            }
        }
    }
}
