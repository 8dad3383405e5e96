/*
 * Creates, saves and restores GameState objects for MyGame. CreateNew gets a player from the
 * factory and moves a new state to the starting level through LevelChanger. Save condenses the
 * active level and player into a SaveData with GetSaveData and writes it as JSON to savegame.dat
 * in user isolated storage. Load reads that file back, and LoadSaveData rebuilds a state from
 * fresh factory objects overwritten with the saved values. Level geometry and doors are not saved;
 * they come back from the level factory through the stored level key.
 */
using FirstPersonShooter.Logic.SerializeConverters;
using FirstPersonShooter.Models;
using FirstPersonShooter.Models.Save;
using System.IO.IsolatedStorage;
using System.Numerics;
using System.Text.Json;

namespace FirstPersonShooter.Logic
{
    public class GameStateManager
    {
        private readonly MyGame game;
        public GameStateManager(MyGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Create a new game state.
        /// </summary>
        /// <returns>Newly created game state.</returns>
        public GameState? CreateNew()
        {
            // A missing factory or player gives null rather than a partly built state.
            if(game.PlayerFactory == null) { return default; }

            var newPlayer = game.PlayerFactory.GetPlayer();
            if(newPlayer == null) { return default; }

            // New games start with a pitch of π/2, about 1.571 radians. Loaded games take the
            // saved pitch instead.
            newPlayer.PitchAngle = (float)Math.PI / 2;

            var newGameState = new GameState(game) { Player = newPlayer };
            // The LevelChanger is built on the new state, not on game.ActiveGameState, so the
            // level change fills in this state.
            var levelChanger = new LevelChanger(game, newGameState);

            levelChanger.ChangeToLevel(game.PlayerFactory.GetStartingLevel(), null);
            return newGameState;
        }

        /// <summary>
        /// Check if we have a save state.
        /// </summary>
        public bool HasSaveState()
        {
            // This checks only that the file exists. A present but corrupt file still counts as a
            // save, and Load then returns null.
            var storage = IsolatedStorageFile.GetUserStoreForAssembly();
            var filename = "savegame.dat";
            return storage.FileExists(filename);
        }

        /// <summary>
        /// Save the current game to isolated storage.
        /// </summary>
        public void Save()
        {
            // If there is no active state, level or player, nothing is written and any existing
            // save stays as it is.
            if (game.ActiveGameState == null) { return; }
            var gameState = game.ActiveGameState;
            if (gameState.ActiveLevel == null) { return; }
            if (gameState.Player == null) { return; }

            var level = gameState.ActiveLevel;
            var player = gameState.Player;

            var saveState = GetSaveData(player, level);
            var storage = IsolatedStorageFile.GetUserStoreForAssembly();
            IsolatedStorageFileStream? stream = null;
            string filename = "savegame.dat";

            try
            {
                // FileMode.Create overwrites an existing save. Any exception while opening ends
                // Save silently.
                stream = storage.OpenFile(filename, FileMode.Create);
            }
            catch (Exception)
            {
                return;
            }

            if (stream != null)
            {
                var streamWriter = new StreamWriter(stream);
                // Vector3 keeps X, Y and Z as fields, which System.Text.Json skips by default, so
                // the converter is what carries positions. Load builds the same options, so both
                // sides read and write one format.
                var options = new JsonSerializerOptions() { Converters = { new Vector3Converter() }, MaxDepth = 10 };
                var saveString = JsonSerializer.Serialize(saveState, options);

                streamWriter.Write(saveString);
                streamWriter.Close();
                stream.Close();
            }
        }

        /// <summary>
        /// Load a game state from file.
        /// </summary>
        public GameState? Load()
        {
            var storage = IsolatedStorageFile.GetUserStoreForAssembly();
            IsolatedStorageFileStream? stream = null;
            string filename = "savegame.dat";
            SaveData? saveState = null;

            try
            {
                // FileMode.Open throws when no save exists. The catch turns that into a null
                // result.
                stream = storage.OpenFile(filename, FileMode.Open);
            }
            catch (Exception)
            {
                return default;
            }

            if (stream != null)
            {
                var streamReader = new StreamReader(stream);
                string text = streamReader.ReadToEnd();

                var options = new JsonSerializerOptions() { Converters = { new Vector3Converter() }, MaxDepth = 10 };
                try
                {
                    // Malformed JSON is swallowed here. saveState stays null, so after the streams
                    // close Load returns null.
                    saveState = (SaveData?)JsonSerializer.Deserialize(text, typeof(SaveData), options);
                }
                catch (Exception)
                {
                }
                
                streamReader.Close();
                stream.Close();
            }

            if(saveState == null) { return default; }
            return LoadSaveData(saveState);
        }

        /// <summary>
        /// Get the save state of a player.
        /// </summary>
        private SaveData GetSaveData(Player player, Level level)
        {
            // Only the level key, the enemies, the pickups and the player are captured. Everything
            // else is rebuilt from factories on load.
            var result = new SaveData();

            //Level
            result.ActiveLevelKey = level.Key;

            //Enemy Placements
            foreach(var enemy in level.Enemies)
            {
                var enemyPlacement = new EnemyPlacement()
                {
                    EnemyKey = enemy.Key,
                    Health = enemy.HealthStats.Health,
                    Position = enemy.Position
                };
                result.EnemyPlacements.Add(enemyPlacement);
            }

            foreach(var pickup in level.Pickups)
            {
                var pickupPlacement = new PickupPlacement()
                {
                    PickupKey = pickup.Key,
                    Position = pickup.Position
                };
                result.PickupPlacements.Add(pickupPlacement);
            }

            // ActiveWeaponKey is written as -1 when the player has no active weapon.
            result.PlayerPlacement = new PlayerPlacement()
            {
                PitchAngle = player.PitchAngle,
                Position = player.Position,
                YawAngle = player.YawAngle,
                HasBlueKey = player.Inventory.HasBlueKey,
                HasGreenKey = player.Inventory.HasGreenKey,
                HasRedKey = player.Inventory.HasRedKey,
                Health = player.HealthStats.Health,
                Armor = player.HealthStats.Armor,
                ActiveWeaponKey = player.ActiveWeapon != null ? player.ActiveWeapon.Key : -1
            };

            // Each owned weapon is stored with its own CurrentAmmo. Ammo in the bag is stored
            // separately by ammo type below.
            foreach(var weapon in player.Inventory.Weapons.Values)
            {
                var weaponAmount = new WeaponAmount()
                {
                    WeaponKey = weapon.Key,
                    CurrentAmmo = weapon.CurrentAmmo,
                };
                result.PlayerPlacement.Weapons.Add(weaponAmount);
            }

            foreach(var ammo in player.Inventory.AmmoBag.Values)
            {
                var ammoAmount = new AmmoBagAmount()
                {
                    AmmoTypeKey = ammo.Key,
                    Amount = ammo.Amount
                };
                result.PlayerPlacement.AmmoAmounts.Add(ammoAmount);
            }
            return result;
        }

        /// <summary>
        /// Load a save state.
        /// </summary>
        private GameState? LoadSaveData(SaveData saveData)
        {
            // All five factories are needed. If any one is missing, the load gives up before
            // anything is built.
            if(game.LevelFactory == null) { return default; }
            if(game.PlayerFactory == null) { return default; }
            if(game.EnemyFactory == null) { return default; }
            if(game.PickupFactory == null) { return default; }
            if(game.WeaponFactory == null) { return default; }

            var result = new GameState(game);
            // The level comes fresh from the factory by key, so doors and geometry return in their
            // factory state.
            result.ActiveLevel = game.LevelFactory.GetLevel(saveData.ActiveLevelKey);
            result.Player = game.PlayerFactory.GetPlayer();

            if(result.ActiveLevel == null) { return default; }
            if(result.Player == null) { return default; }

            var player = result.Player;
            
            //Player
            player.Position = saveData.PlayerPlacement.Position;
            player.YawAngle = saveData.PlayerPlacement.YawAngle;
            player.PitchAngle = saveData.PlayerPlacement.PitchAngle;
            player.Inventory.HasRedKey = saveData.PlayerPlacement.HasRedKey;
            player.Inventory.HasGreenKey = saveData.PlayerPlacement.HasGreenKey;
            player.Inventory.HasBlueKey = saveData.PlayerPlacement.HasBlueKey;
            // Health and armor go through the setters rather than being assigned directly.
            player.HealthStats.SetHealth(saveData.PlayerPlacement.Health);
            player.HealthStats.SetArmor(saveData.PlayerPlacement.Armor);
            
            //Player Ammo
            foreach(var ammo in saveData.PlayerPlacement.AmmoAmounts)
            {
                // The factory player already starts with some of every type, so only the
                // difference to the saved amount is added.
                player.Inventory.AddAmmo(ammo.AmmoTypeKey, ammo.Amount - player.Inventory.GetAmmo(ammo.AmmoTypeKey));
            }
            
            //Player Weapons
            foreach(var weapon in saveData.PlayerPlacement.Weapons)
            {
                // A weapon the factory player already holds takes the saved clip; weapon keys the
                // factory no longer knows are skipped silently.
                var foundWeapon = player.Inventory.GetWeaponByKey(weapon.WeaponKey) ?? game.WeaponFactory.GetWeapon(weapon.WeaponKey);
                if(foundWeapon != null)
                {
                    // The saved clip is applied before AddWeapon, whether the weapon came from the
                    // inventory or from the factory.
                    foundWeapon.CurrentAmmo = weapon.CurrentAmmo;
                    player.Inventory.AddWeapon(foundWeapon);
                }
            }
            // The active weapon is looked up only after every saved weapon has been added, so it
            // can be one the factory player did not start with.
            player.ActiveWeapon = player.Inventory.GetWeaponByKey(saveData.PlayerPlacement.ActiveWeaponKey);
            
            //Enemy Placements
            result.ActiveLevel!.Enemies.Clear();
            foreach(var enemy in saveData.EnemyPlacements)
            {
                // Each enemy is recreated at its saved position, and its factory health is
                // replaced by the saved value. Enemies missing from the save are not brought back,
                // because the list was cleared first.
                var foundEnemy = game.EnemyFactory.GetEnemy(enemy.EnemyKey, enemy.Position);
                if(foundEnemy != null)
                {
                    foundEnemy.HealthStats.SetHealth(enemy.Health);
                    result.ActiveLevel.Enemies.Add(foundEnemy);
                }
            }

            //Pickup Placements
            result.ActiveLevel.Pickups.Clear();
            // Pickups are handled the same way: only those saved are recreated, so collected ones
            // stay gone.
            foreach(var pickup in saveData.PickupPlacements)
            {
                var foundPickup = game.PickupFactory.GetPickup(pickup.PickupKey, pickup.Position);
                if(foundPickup != null)
                {
                    result.ActiveLevel.Pickups.Add(foundPickup);
                }
            }

            //Background music
            game.StopBackgroundMusic();
            // The background music switches to the loaded level's track while Load is still
            // running, before the caller receives the state.
            game.BackgroundMusic = result.ActiveLevel.BackgroundMusic;
            game.PlayBackgroundMusic();

            return result;
        }
    }
}
