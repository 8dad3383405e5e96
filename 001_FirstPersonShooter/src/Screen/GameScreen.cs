/*
 * Runs gameplay. Each activation picks up the game's current GameState, hands it to a reused
 * PlayerCamera and locks the mouse into gaming mode. Each Update either opens the pause screen on
 * a throttled Menu press, or advances the state one tick. It then checks the player for victory or
 * death and switches to the matching end screen.
 */
using FirstPersonShooter.Controls;
using FirstPersonShooter.Models;
using GameEngine.Input;

namespace FirstPersonShooter.Screen
{
    public class GameScreen : IScreen
    {
        private readonly MyGame game;

        // Things we need for the game's logic engine
        private GameState gameState;

        // Things we need to render the game's content
        private PlayerCamera camera;

        public GameScreen(MyGame game)
        {
            this.game = game;

            // The camera is created once and reused; only its GameState is replaced on activation.
            this.camera = new PlayerCamera(game);
        }

        public void Activate()
        {
            // Mouse locked to the center for game action
            this.game.InputDevice.SetMouseMode(MouseMode.Gaming);

            // Re-read on every activation, because this screen instance is cached and a new game
            // may have replaced the active state since the last visit.
            this.gameState = game.ActiveGameState;

            this.camera.GameState = this.gameState;
        }

        public void Deactivate()
        {

        }

        public void Draw()
        {
            this.camera.Draw();
        }

        public void Update(InputState inputState)
        {
            // Pause is checked first and returns at once, so the state doesn't advance on the tick
            // that opens the pause screen.
            if (game.CanDoCommonInput() && inputState.Menu)
            {
                game.ResetCommonInput();
                game.ActivateScreen(ScreenTypes.Pause);
                return;
            }

            if (this.gameState != null)
            {
                this.gameState.Update(game, inputState);

                if (this.gameState.Player != null)
                {
                    // Victory is tested before death, so a player flagged as both goes to the win
                    // screen.
                    if (this.gameState.Player.IsVictorious)
                    {
                        this.game.ActivateScreen(ScreenTypes.GameWin);
                        return;
                    }
                    else if (this.gameState.Player.IsDead)
                    {
                        this.game.ActivateScreen(ScreenTypes.GameOver);
                    }
                }
            }
        }
    }
}
