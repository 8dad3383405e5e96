/*
 * Builds one file-backed repository per content kind from a directory path and can write them all
 * back to the same file names. The constructor derives every file path from one directory prefix,
 * and each repository loads its own file as it is created. Save later writes every repository in a
 * fixed order to paths built from the current workingDirectory, and reports the outcome as a
 * single bool.
 */
using RawResources.Repositories;
using RawResources.Models.Resources;
using System;
using RawResources.Models;
using RawResources.Models.Levels;
using RawResources.Models.Items;

namespace RawResources
{
    public class DefaultRawContentManager : IRawContentManager
    {
        /// <summary>
        /// Prefix joined to every content file name; it is either empty or ends in "/". Only Save
        /// reads it after construction, so changing it later redirects where files are written
        /// without reloading anything.
        /// </summary>
        public string workingDirectory;

        public IRawContentRepository<GraphicDefinition> GraphicRepository { get; private set; }

        public IRawContentRepository<SoundDefinition> SoundRepository { get; private set; }

        public IRawContentRepository<FontDefinition> FontRepository { get; private set; }

        public IRawContentRepository<PlayerDefinition> PlayerRepository { get; private set; }

        public IRawContentRepository<LevelDefinition> LevelRepository { get; private set; }

        public IRawContentRepository<WeaponDefinition> WeaponRepository { get; private set; }

        public IRawContentRepository<PickupDefinition> PickupRepository { get; private set; }

        public IRawContentRepository<AmmoTypeDefinition> AmmoTypeRepository { get; private set; }

        public IRawContentRepository<EnemyDefinition> EnemyRepository { get; private set; }


        public DefaultRawContentManager(string path)
        {
            // The path must not be null, because Equals is called on it. An empty path keeps the
            // prefix empty, so "graphics.csv" resolves against the process's current directory. A
            // path of "data" becomes "data/", which gives "data/graphics.csv".
            if (!path.Equals(""))
            {
                path = path + "/";
            }
            workingDirectory = path;
            GraphicRepository = new FileGraphicRepository(workingDirectory + "graphics.csv");
            SoundRepository = new FileSoundRepository(workingDirectory + "sounds.csv");
            FontRepository = new FileFontRepository(workingDirectory + "fonts.csv");
            PlayerRepository = new FilePlayerRepository(workingDirectory + "player.csv");
            LevelRepository = new FileLevelRepository(workingDirectory + "levels.dat");
            AmmoTypeRepository = new FileAmmoTypeRepository(workingDirectory + "ammoTypes.csv");
            WeaponRepository = new FileWeaponRepository(workingDirectory + "weapons.csv");
            PickupRepository = new FilePickupRepository(workingDirectory + "pickups.csv");
            EnemyRepository = new FileEnemyRepository(workingDirectory + "enemies.csv");
        }

        public bool Save()
        {
            // An exception from any repository ends the sequence and returns false. Files saved
            // before the failure stay written, and later ones are not touched, so true means all
            // nine saves completed.
            try
            {
                GraphicRepository.Save(workingDirectory + "graphics.csv");
                SoundRepository.Save(workingDirectory + "sounds.csv");
                FontRepository.Save(workingDirectory + "fonts.csv");
                PlayerRepository.Save(workingDirectory + "player.csv");
                LevelRepository.Save(workingDirectory + "levels.dat");
                AmmoTypeRepository.Save(workingDirectory + "ammoTypes.csv");
                WeaponRepository.Save(workingDirectory + "weapons.csv");
                PickupRepository.Save(workingDirectory + "pickups.csv");
                EnemyRepository.Save(workingDirectory + "enemies.csv");
            } 
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
