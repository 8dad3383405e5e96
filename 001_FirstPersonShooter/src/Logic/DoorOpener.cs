/*
 * Opens the first door in the active level that overlaps a search cube and whose required keys the
 * given inventory holds, then plays the door sound. AttemptToUseDoor scans Doors in list order,
 * uses CanOpenDoor as the key check and stops at the first match.
 */
using FirstPersonShooter.Models;
using System.Numerics;

namespace FirstPersonShooter.Logic
{
    public class DoorOpener
    {
        private readonly MyGame game;
        private readonly GameState gameState;

        /// <summary>
        /// An object that handles opening doors
        /// </summary>
        public DoorOpener(MyGame game, GameState gameState)
        {
            this.game = game;
            this.gameState = gameState;
        }

        /// <summary>
        /// Attempt to use a door
        /// </summary>
        /// <param name="inventory">Player inventory</param>
        /// <param name="searchArea">Search area</param>
        public bool AttemptToUseDoor(Inventory inventory, Cube searchArea)
        {
            if(gameState.ActiveLevel == null) { return false; }

            foreach(var door in gameState.ActiveLevel.Doors)
            {
                var doorCube = door.GetCollisionCube();
                // The && short-circuits, so keys are checked only for overlapping doors. A locked
                // overlapping door does not end the search, and a later one can still open.
                if(searchArea.Intersects(doorCube) && CanOpenDoor(inventory, door))
                {
                    door.Activate();

                    var sound = game.SoundManager.GetSoundByName("sounds/door.wav");
                    // A missing sound skips playback, and the method still returns true.
                    sound?.Play();
                   
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decide whether or not we can open the door
        /// </summary>
        private bool CanOpenDoor(Inventory inventory, Door door)
        {
            // The result starts true and is cleared by each required key the inventory lacks. A
            // door with no key requirements always passes.
            var result = true;
            if(door.RequiresBlueKey && !inventory.HasBlueKey) {  result = false; }
            if(door.RequiresGreenKey && !inventory.HasGreenKey) { result = false; }
            if(door.RequiresRedKey && !inventory.HasRedKey) { result = false; }

            return result;
        }
    }
}
