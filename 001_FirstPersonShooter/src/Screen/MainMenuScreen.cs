/*
 * Builds and runs the title menu: a full-screen background, a centred title rendered from a font,
 * a column of New Game, optional Load Game and Exit buttons, and a mouse cursor. Init lays these
 * out from the screen size and fills two lists. The controls list holds everything that is drawn
 * and updated, in the order added. The buttons list holds only the focusable entries, in menu
 * order. Focus moves either when the mouse hovers a button or with Up/Down, which wrap around the
 * button list. Button clicks switch screens, load a saved state or set the quit flag on the game.
 */
using FirstPersonShooter.Controls;
using FirstPersonShooter.Logic;
using FirstPersonShooter.Models;
using GameEngine.Input;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace FirstPersonShooter.Screen;

public class MainMenuScreen : IScreen
{
    private readonly MyGame game;
    /// <summary>
    /// Every control on the screen, drawn and updated in insertion order, so later entries are
    /// handled after earlier ones.
    /// </summary>
    private IList<IControl> controls;
    /// <summary>
    /// Only the focusable buttons, top to bottom; MoveCursor steps through this list by index.
    /// </summary>
    private IList<ButtonControl> buttons;

    public MainMenuScreen(MyGame game)
    {
        this.game = game;

        this.controls = new List<IControl>();
        this.buttons = new List<ButtonControl>();

        Init();
    }

    /// <summary>
    /// Rebuilds the whole layout and clears both lists first, so calling it again replaces the old
    /// controls instead of adding duplicates.
    /// </summary>
    private void Init()
    {
        int screenWidth = game.GraphicsDevice.ScreenWidth;
        int screenHeight = game.GraphicsDevice.ScreenHeight;

        int centerX = screenWidth / 2;

        int buttonWidth = 180;
        int buttonHeight = 48;
        int buttonPadding = 20;

        int x = 0;
        int y = 0;

        int x2 = 0;
        int y2 = 0;

        float depth = 0.9f;

        controls.Clear();
        buttons.Clear();

        x = 0;
        // The corners run from the full screen height down to zero across the full width, so the
        // background covers the whole screen.
        y = screenHeight;
        x2 = screenWidth;
        y2 = 0;

        var titleBackgroundImage = new ImageControl(game, @"graphics/ui/title-background.png", new Vector2(x, y), new Vector2(x2, y2), depth);
        controls.Add(titleBackgroundImage);

        depth = 0.5f;

        var textureTitle = game.FontRenderer.RenderString("kongtext", "INVASION", 40, 255, 255, 255);
        x = centerX - textureTitle.Width / 2;
        y = screenHeight - 96;
        var gameTitle = new LabelControl(game, textureTitle, new Vector2(x, y), depth);
        controls.Add(gameTitle);

        // Buttons start below the title with fixed margins. For example, screenHeight 720 and a
        // 40-pixel-high title give 720-96-40-96-64 = 424, so New Game spans Y 424 down to 376.
        int startingY = screenHeight - 96 - textureTitle.Height - 96 - 64;

        x = centerX - buttonWidth / 2;
        y = startingY;
        x2 = centerX + buttonWidth / 2;
        y2 = y - buttonHeight;
        var newGameButton = new ButtonControl(game, "New Game", new Vector2(x, y), new Vector2(x2, y2), depth);
        newGameButton.Click += NewGame;
        controls.Add(newGameButton);
        buttons.Add(newGameButton);

        GameStateManager gsm = new GameStateManager(game);
        // Load Game is added only if a save exists when the layout is built. Because Activate
        // calls Init again, the button appears the next time the menu is shown after a save is
        // made.
        if (gsm.HasSaveState())
        {
            x = centerX - buttonWidth / 2;
            y = startingY - buttonHeight - buttonPadding;
            x2 = centerX + buttonWidth / 2;
            y2 = y - buttonHeight;
            var loadGameButton = new ButtonControl(game, "Load Game", new Vector2(x, y), new Vector2(x2, y2), depth);
            loadGameButton.Click += LoadGame;
            controls.Add(loadGameButton);
            buttons.Add(loadGameButton);
        }

        x = centerX - buttonWidth / 2;
        // The Exit slot sits at a fixed two rows and four paddings below startingY, whether or not
        // Load Game exists. With startingY 424 it spans 248 to 200, leaving a gap when there is no
        // save.
        y = startingY - (buttonHeight * 2) - (buttonPadding * 4);
        x2 = centerX + buttonWidth / 2;
        y2 = y - buttonHeight;
        var closeGameButton = new ButtonControl(game, "Exit", new Vector2(x, y), new Vector2(x2, y2), depth);
        closeGameButton.Click += CloseGame;
        controls.Add(closeGameButton);
        buttons.Add(closeGameButton);

        depth = 0.00001f;
        // Added last, so the cursor is drawn and updated after every other control.
        var mouseCursor = new MouseCursorControl(game, @"graphics/ui/cursor.png", new Vector2(0, 0), depth);
        controls.Add(mouseCursor);
    }

    public void Activate()
    {
        Init();

        game.InputDevice.SetMouseMode(MouseMode.UI);

        // Stops any track that is already playing before switching to the title song.
        game.StopBackgroundMusic();
        game.BackgroundMusic = game.SoundManager.GetSoundByName("songs/title.wav");
        game.PlayBackgroundMusic();
    }

    public void Deactivate()
    {
    }

    public void Draw()
    {
        for (int i = 0; i < controls.Count; i++)
        {
            controls[i].Draw();
        }
    }

    public void Update(InputState inputState)
    {
        // Mouse hover is applied before the keys, so when both happen in one frame, an Up/Down
        // move starts from the hovered button.
        SelectBasedOnCursorIfMoved(inputState);

        // Up/Down act only when CanDoCommonInput allows, and ResetCommonInput runs after each
        // move. Up wins if both keys are pressed.
        if (game.CanDoCommonInput())
        {
            if (inputState.Up)
            {
                MoveCursor(-1);
                game.ResetCommonInput();
            }
            else if (inputState.Down)
            {
                MoveCursor(1);
                game.ResetCommonInput();
            }
        }

        for (int i = 0; i < controls.Count; i++)
        {
            controls[i].Update(inputState);
        }
    }

    /// <summary>
    /// Runs only when the mouse moved this frame; a button under the pointer takes focus from the
    /// previously focused one. Focus stays where it was if the pointer is over no button.
    /// </summary>
    private void SelectBasedOnCursorIfMoved(InputState inputState)
    {
        bool hasMouseMoved = false;

        if (inputState.MouseMovement.X != 0)
        {
            hasMouseMoved = true;
        }
        else if (inputState.MouseMovement.Y != 0)
        {
            hasMouseMoved = true;
        }

        if (hasMouseMoved)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i].ContainsPosition(inputState.MousePosition))
                {
                    var currentFocused = buttons.Where(x =>
                    {
                        return x.IsFocused == true;
                    }).FirstOrDefault();
                    if (currentFocused != null)
                    {
                        currentFocused.IsFocused = false;
                    }
                    buttons[i].IsFocused = true;
                }
            }
        }
    }

    /// <summary>
    /// Steps focus by i with wraparound. With no focused button the start index is -1, so Down (1)
    /// lands on 0, and Up (-1) gives -2, which wraps to the last button. With three buttons and
    /// focus on index 2, Down gives 3, which wraps to 0.
    /// </summary>
    private void MoveCursor(int i)
    {
        var currentFocused = buttons.Where(x =>
        {
            return x.IsFocused == true;
        }).FirstOrDefault();

        int nextIndex = -1;

        if (currentFocused != null)
        {
            nextIndex = buttons.IndexOf(currentFocused);
        }

        nextIndex += i;

        if (nextIndex < 0)
        {
            nextIndex = buttons.Count - 1;
        }
        else if (nextIndex >= buttons.Count)
        {
            nextIndex = 0;
        }

        if (currentFocused != null)
        {
            currentFocused.IsFocused = false;
        }
        buttons[nextIndex].IsFocused = true;
    }

    private void CloseGame()
    {
        // Only sets the flag on the game; nothing else happens here.
        game.RequestToQuit = true;
    }

    private void NewGame()
    {
        game.ActivateScreen(ScreenTypes.GameStart);
    }

    private void DirectToNewGame()
    {
        GameStateManager manager = new GameStateManager(game);
        GameState gameState = manager.CreateNew();
        if (gameState != null)
        {
            game.ActiveGameState = gameState;
            game.ActivateScreen(ScreenTypes.Game);
        }
    }

    private void LoadGame()
    {
        GameStateManager manager = new GameStateManager(game);
        GameState gameState = manager.Load();
        // If Load returns null, the menu stays active and unchanged.
        if (gameState != null)
        {
            game.ActiveGameState = gameState;
            game.ActivateScreen(ScreenTypes.Game);
        }
    }
}
