using FirstPersonShooter.Logic;
using GameEngine.Input;

namespace FirstPersonShooter.Models
{
    /// <summary>
    /// One game in play: the player, the active level and the logic that works on them.
    /// </summary>
    public class GameState
    {
        public Player? Player { get; set; }
        public Level? ActiveLevel { get; set; }

        public CollisionDetector CollisionDetector { get; private set; }
        public Physics Physics { get; private set; }
        public BulletLauncher BulletLauncher { get; private set; }
        public NodeReader NodeReader { get; private set; }

        /// <summary>
        /// Physics reads the collision detector when it is built, so the detector comes first.
        /// </summary>
        public GameState(MyGame game)
        {
            CollisionDetector = new CollisionDetector(this);
            Physics = new Physics(this);
            BulletLauncher = new BulletLauncher(this, game.TextureManager);
            NodeReader = new NodeReader();
        }

        /// <summary>
        /// The player, then the level. While a note is open only the reader updates and the world
        /// waits, so the Use press that closes the note does not reopen it.
        /// </summary>
        public void Update(MyGame game, InputState inputState)
        {
            if (NodeReader.IsReading)
            {
                NodeReader.Update(inputState);
                return;
            }

            Player?.Update(game, this, inputState);
            ActiveLevel?.Update(game, this);
        }
    }
}
