/*
 * Runs the top-level game: Init loads textures, sounds and fonts from the Content folder, builds
 * the factories in dependency order and shows the main menu. Update and Draw then pass each tick
 * to whichever screen is active. Screens are created on first activation and then cached, so each
 * keeps its fields between visits. A shared tick counter throttles menu-style inputs across all
 * screens. The current background Sound is held here so screens can stop one track and start
 * another.
 */
using FirstPersonShooter.Factories;
using FirstPersonShooter.Models;
using FirstPersonShooter.Screen;
using GameEngine;
using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Input;
using RawResources;

namespace FirstPersonShooter
{
    public class MyGame : Game
    {
        /// <summary>
        /// Source of every content repository read in Init; it is also passed to each factory.
        /// </summary>
        private IRawContentManager rawContentManager;

        /// <summary>
        /// Cache filled by ActivateScreen and keyed by screen type. Entries are never removed, so a
        /// screen built once is reused for the rest of the run.
        /// </summary>
        private IDictionary<ScreenTypes, IScreen> screens;
        private IScreen activeScreen;

        /// <summary>
        /// Counts Update calls since the last ResetCommonInput, capped at INPUT_TICK_MAX. It starts
        /// at 0, so common input is refused for the first ten updates.
        /// </summary>
        private int commonInputTickCounter;
        private readonly int INPUT_TICK_MAX = 10;

        /// <summary>
        /// Set by the start screen when a new game is created, and read by GameScreen each time it
        /// is activated.
        /// </summary>
        public GameState ActiveGameState { get; set; }
        /// <summary>
        /// Null until some screen assigns a track; the Play and Stop helpers check for that.
        /// </summary>
        public Sound BackgroundMusic { get; set; }

        public AmmoTypeFactory AmmoTypeFactory { get; private set; }
        public WeaponFactory WeaponFactory { get; private set; }
        public PickupFactory PickupFactory { get; private set; }
        public LevelFactory LevelFactory { get; private set; }
        public PlayerFactory PlayerFactory { get; private set; }
        public EnemyFactory EnemyFactory { get; private set; }
        public DecalFactory DecalFactory { get; private set; }
        public EffectsFactory EffectsFactory { get; private set; }

        public MyGame(int xRes, int yRes)
            : base(xRes, yRes, false)
        {
            screens = new Dictionary<ScreenTypes, IScreen>();
            commonInputTickCounter = 0;
        }

        /// <summary>
        /// Loads the game content, creates the factories and shows the main menu.
        /// </summary>
        public override bool Init()
        {
            // If the engine fails to initialise, nothing below runs and the game reports failure.
            if (!base.Init())
            {
                return false;
            }

            this.rawContentManager = new DefaultRawContentManager(ExecutingPath + "Content");

            // The managers are filled before any factory is built, since most factories are
            // constructed with them.
            TextureManager.Load(rawContentManager.GraphicRepository.GetAllContent());
            SoundManager.Load(rawContentManager.SoundRepository.GetAllContent());
            FontRenderer.Load(rawContentManager.FontRepository.GetAllContent());

            /*
             * It's got a lot of factories, but I don't want to have a giant factory that creates everything.
             * 
             * Some factories create things that don't directly own another, but might create children of others.
             */
            this.AmmoTypeFactory = new AmmoTypeFactory(this.rawContentManager);
            this.PickupFactory = new PickupFactory(this.rawContentManager, TextureManager);
            this.DecalFactory = new DecalFactory(this.rawContentManager, TextureManager);
            this.EffectsFactory = new EffectsFactory(this.rawContentManager, TextureManager);

            this.WeaponFactory = new WeaponFactory(AudioDevice, rawContentManager, TextureManager, SoundManager);
            this.EnemyFactory = new EnemyFactory(this.rawContentManager, TextureManager);
            // LevelFactory and PlayerFactory take other factories as arguments, so those are
            // created above first. Reordering would pass still-null properties in.
            this.LevelFactory = new LevelFactory(
                this.rawContentManager,
                TextureManager,
                SoundManager,
                this.PickupFactory,
                this.EnemyFactory
            );
            this.PlayerFactory = new PlayerFactory(this.rawContentManager, this.AmmoTypeFactory, this.WeaponFactory);

            // Runs only after every factory property is set, so a screen built here can reach any
            // of them through the game.
            this.ActivateScreen(ScreenTypes.MainMenu);

            return true;
        }

        public void ActivateScreen(ScreenTypes screenType)
        {
            // GameOver, GameStart and GameWin compute their layout in their constructors from the
            // screen size at that moment. The layout is not redone on later activations or after a
            // window-mode flip.
            if (!screens.ContainsKey(screenType))
            {
                if (screenType == ScreenTypes.MainMenu)
                {
                    screens.Add(ScreenTypes.MainMenu, new MainMenuScreen(this));
                }
                else if (screenType == ScreenTypes.Game)
                {
                    screens.Add(ScreenTypes.Game, new GameScreen(this));
                }
                else if (screenType == ScreenTypes.Pause)
                {
                    screens.Add(ScreenTypes.Pause, new PauseScreen(this));
                }
                else if (screenType == ScreenTypes.GameOver)
                {
                    screens.Add(ScreenTypes.GameOver, new GameOverScreen(this));
                }
                else if (screenType == ScreenTypes.GameWin)
                {
                    screens.Add(ScreenTypes.GameWin, new GameWinScreen(this));
                }
                else if (screenType == ScreenTypes.GameStart)
                {
                    screens.Add(ScreenTypes.GameStart, new GameStartScreen(this));
                }
            }

            // A screen type with no branch above is never added, so this indexer throws
            // KeyNotFoundException for it.
            this.activeScreen = screens[screenType];
            // Activate runs on every switch, including a return to an already-built screen.
            // Per-visit setup such as mouse mode, music or game state therefore belongs there, not
            // in constructors.
            this.activeScreen.Activate();
        }

        public override void Draw()
        {
            // The engine's draw runs before the active screen's draw.
            base.Draw();
            if (this.activeScreen != null)
            {
                this.activeScreen.Draw();
            }
        }

        public override void Update()
        {
            base.Update();

            // Input is read once per tick, and this same state is handed to the active screen.
            var inputDeviceState = InputDevice.GetState();

            // The cap keeps the counter at 10 rather than letting it grow. Because this increment
            // runs before the screen's Update, after a reset to 0 the tenth following Update
            // raises it to 10 and input is accepted on that same tick.
            if (this.commonInputTickCounter < this.INPUT_TICK_MAX)
            {
                this.commonInputTickCounter = this.commonInputTickCounter + 1;
            }

            if (inputDeviceState.CloseProgram)
            {
                RequestToQuit = true;
            }

            // Gated by the shared counter so that holding the key doesn't flip window mode on
            // every tick. The reset afterwards also blocks screen navigation for the next ten
            // updates.
            if (inputDeviceState.ResolutionChange && CanDoCommonInput())
            {
                GraphicsDevice.FlipWindowMode();

                InputDevice.ResetMouse();

                ResetCommonInput();
            }

            if (this.activeScreen != null)
            {
                this.activeScreen.Update(inputDeviceState);
            }
        }

        public void StopBackgroundMusic()
        {
            if (this.BackgroundMusic != null)
            {
                this.BackgroundMusic.Stop();
            }
        }

        public void PlayBackgroundMusic()
        {
            if (this.BackgroundMusic != null)
            {
                this.BackgroundMusic.Play();
            }
        }

        /// <summary>
        /// True once ten updates have passed since the last reset. The counter is shared by every
        /// screen, so a reset in one screen also delays input in the screen it switches to.
        /// </summary>
        public bool CanDoCommonInput()
        {
            return this.commonInputTickCounter >= INPUT_TICK_MAX;
        }

        public void ResetCommonInput()
        {
            this.commonInputTickCounter = 0;
        }
    }
}
