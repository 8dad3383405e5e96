/*
 * Drives the menus and the game screen through TestGame's Press and Tick, checking focus, screen
 * changes, the background music and a full save and load. Button focus is read from each screen's
 * private buttons list by reflection, so the tests rely on that field's name and type. The save
 * test clears the isolated-storage save file before and after it runs. Tests share the "game"
 * fixture, so state changed on the game, such as RequestToQuit, is put back afterwards.
 */
using System.IO.IsolatedStorage;
using System.Numerics;
using System.Reflection;
using FirstPersonShooter.Controls;
using FirstPersonShooter.Logic;
using FirstPersonShooter.Screen;
using GameEngine.Input;
using Xunit;

namespace FirstPersonShooter.Tests;

/// <summary>The menus, a new game, pause, save and load, and the music.</summary>
[Collection("game")]
public class ScreenTests
{
    /// <summary>
    /// Reused inputs, each holding a single key.
    /// </summary>
    private static readonly InputState Up = new() { Up = true };
    private static readonly InputState Down = new() { Down = true };
    private static readonly InputState Use = new() { Use = true };

    private readonly GameFixture fixture;

    public ScreenTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    private static IList<ButtonControl> Buttons(IScreen screen) =>
        (IList<ButtonControl>)screen.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(screen)!;

    /// <summary>
    /// Single also checks that exactly one button is focused, and it throws when none or several
    /// are.
    /// </summary>
    private static int Focused(IScreen screen) => Buttons(screen).IndexOf(Buttons(screen).Single(b => b.IsFocused));

    /// <summary>Presses the focused button: the click lands twelve updates after the press.</summary>
    private static void Click(TestGame game) => game.Press(Use, 13);

    /// <summary>
    /// The save lives in the assembly's isolated user store as savegame.dat.
    /// </summary>
    private static void DeleteSave() => IsolatedStorageFile.GetUserStoreForAssembly().DeleteFile("savegame.dat");

    [Fact]
    public void MenuFocusMovesAndWrapsByKeysAndMouseAndButtonsPress()
    {
        fixture.Do(game =>
        {
            game.ActivateScreen(ScreenTypes.Pause);
            var pause = game.ActiveScreen;
            // The first Down lands on button 0. Up from 0 wraps to the last button, 2, and Down
            // from 2 wraps back to 0.
            game.Press(Down);
            Assert.Equal(0, Focused(pause));
            game.Press(Up);
            Assert.Equal(2, Focused(pause));
            game.Press(Down);
            Assert.Equal(0, Focused(pause));

            var mainMenuButton = Buttons(pause)[2];
            // Scans a 72 by 72 grid of points, 20 apart in X and 10 in Y, for the first point
            // inside button 2. A nonzero MouseMovement with the pointer there moves focus to that
            // button.
            var over = Enumerable.Range(0, 72).SelectMany(x => Enumerable.Range(0, 72).Select(y => new Vector2(x * 20, y * 10))).First(mainMenuButton.ContainsPosition);
            pause.Update(new InputState { MouseMovement = new Vector2(1, 0), MousePosition = over });
            Assert.Equal(2, Focused(pause));
            // Button 2 of the pause screen leads to the main menu.
            Click(game);
            Assert.IsType<MainMenuScreen>(game.ActiveScreen);

            // With nothing focused, Up picks the last button, Exit.
            game.Press(Up);
            // Clicking Exit sets RequestToQuit. The flag is cleared so the shared game does not
            // carry the request into later tests.
            Click(game);
            Assert.True(game.RequestToQuit);
            game.RequestToQuit = false;
        });
    }

    [Fact]
    public void NewGameShowsThePrologueAndStartEntersTheFirstLevelWithTheStartingPlayer()
    {
        fixture.Do(game =>
        {
            game.ActivateScreen(ScreenTypes.MainMenu);
            // Down focuses the first main-menu button, and clicking it opens the prologue screen
            // with its own song.
            game.Press(Down);
            Click(game);
            Assert.IsType<GameStartScreen>(game.ActiveScreen);
            Assert.Same(game.SoundManager.GetSoundByName("songs/game-start.wav"), game.BackgroundMusic);

            // Down then Click on the prologue screen starts level 0.
            game.Press(Down);
            Click(game);
            Assert.IsType<GameScreen>(game.ActiveScreen);
            var state = game.ActiveGameState;
            var player = state.Player!;
            Assert.Equal(0, state.ActiveLevel!.Key);
            // Only X and Y are compared with the start position, because the player then falls and
            // comes to rest at Z 1.
            Assert.Equal((state.ActiveLevel.StartPosition.X, state.ActiveLevel.StartPosition.Y), (player.Position.X, player.Position.Y));
            Assert.Equal((100, 100, 0, 100), (player.HealthStats.Health, player.HealthStats.MaxHealth, player.HealthStats.Armor, player.HealthStats.MaxArmor));
            Assert.Equal("Pistol", player.ActiveWeapon.Name);
            Assert.Equal(10, player.Inventory.AmmoBag.Count);
            Assert.Same(state.ActiveLevel.BackgroundMusic, game.BackgroundMusic);
            Assert.True(game.BackgroundMusic.IsPlaying());

            // The game runs from the screen's own update: the player falls onto the floor.
            game.Tick(20);
            Assert.Equal(1, player.Position.Z);

            // Setting IsVictorious is enough for the next tick to switch to the win screen and its
            // song.
            player.IsVictorious = true;
            game.Tick();
            Assert.IsType<GameWinScreen>(game.ActiveScreen);
            Assert.Same(game.SoundManager.GetSoundByName("songs/game-win.wav"), game.BackgroundMusic);
        });
    }

    [Fact]
    public void PauseResumesSavesAndTheMainMenuThenLoadsTheGameBack()
    {
        // Removes any leftover save, so HasSaveState below can only be true because of this test's
        // own save.
        DeleteSave();
        fixture.Do(game =>
        {
            // Starts directly in a new game, without going through the menus.
            game.ActiveGameState = new GameStateManager(game).CreateNew()!;
            game.ActivateScreen(ScreenTypes.Game);
            var state = game.ActiveGameState;
            var player = state.Player!;
            var levelMusic = game.BackgroundMusic;

            // Menu pauses without changing the music, and Menu again resumes the very same state
            // object.
            game.Press(new InputState { Menu = true });
            Assert.IsType<PauseScreen>(game.ActiveScreen);
            Assert.Same(levelMusic, game.BackgroundMusic);
            game.Press(new InputState { Menu = true });
            Assert.IsType<GameScreen>(game.ActiveScreen);
            Assert.Same(state, game.ActiveGameState);

            player.Position = new Vector3(300, 200, 1);
            player.YawAngle = 1.25f;
            player.HealthStats.SetHealth(64);
            player.HealthStats.SetArmor(12);
            player.Inventory.HasRedKey = true;
            player.ActiveWeapon.CurrentAmmo = 5;
            // Takes three from the reserve of ammo key 1, so the saved reserve is not the starting
            // amount.
            player.Inventory.AddAmmo(1, -3);
            int reserve = player.Inventory.GetAmmo(1);
            state.ActiveLevel!.Enemies[0].Position = new Vector3(500, 600, 1);
            state.ActiveLevel.Enemies[0].HealthStats.SetHealth(7);
            state.ActiveLevel.Pickups.RemoveAt(0);
            // Enemies and pickups are recorded after the changes, so the loaded level must keep
            // the moved, hurt enemy and lack the removed pickup.
            var enemies = state.ActiveLevel.Enemies.Select(e => (e.Key, e.Position, e.HealthStats.Health)).ToList();
            var pickups = state.ActiveLevel.Pickups.Select(p => (p.Key, p.Position)).ToList();

            // In the pause menu two Downs focus button 1, which saves. One more Down then focuses
            // button 2, the main menu.
            game.Press(new InputState { Menu = true });
            game.Press(Down);
            game.Press(Down);
            Click(game);
            Assert.True(new GameStateManager(game).HasSaveState());
            game.Press(Down);
            Click(game);
            var menu = game.ActiveScreen;
            Assert.IsType<MainMenuScreen>(menu);
            // With a save present the main menu has three buttons, and two Downs reach button 1,
            // which loads the save.
            Assert.Equal(3, Buttons(menu).Count);

            game.Press(Down);
            game.Press(Down);
            Click(game);
            Assert.IsType<GameScreen>(game.ActiveScreen);
            var loaded = game.ActiveGameState;
            // The loaded state is a new object, and its player, weapon, ammo, enemies and pickups
            // must equal what was saved.
            Assert.NotSame(state, loaded);
            var loadedPlayer = loaded.Player!;
            Assert.Equal((new Vector3(300, 200, 1), 1.25f, 64, 12, true), (loadedPlayer.Position, loadedPlayer.YawAngle, loadedPlayer.HealthStats.Health, loadedPlayer.HealthStats.Armor, loadedPlayer.Inventory.HasRedKey));
            Assert.Equal((player.ActiveWeapon.Key, 5, reserve), (loadedPlayer.ActiveWeapon.Key, loadedPlayer.ActiveWeapon.CurrentAmmo, loadedPlayer.Inventory.GetAmmo(1)));
            Assert.Equal(enemies, loaded.ActiveLevel!.Enemies.Select(e => (e.Key, e.Position, e.HealthStats.Health)));
            Assert.Equal(pickups, loaded.ActiveLevel.Pickups.Select(p => (p.Key, p.Position)));
            Assert.Same(loaded.ActiveLevel.BackgroundMusic, game.BackgroundMusic);
        });
        // Cleared again so the save file does not reach later tests.
        DeleteSave();
    }
}
