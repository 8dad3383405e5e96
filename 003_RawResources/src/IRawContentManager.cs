/*
 * Groups nine typed repositories, one per content kind such as graphics, sounds, levels, weapons
 * and enemies, behind one interface, so callers reach every kind of raw content through a single
 * object.
 */
using RawResources.Models;
using RawResources.Models.Items;
using RawResources.Models.Levels;
using RawResources.Models.Resources;
using RawResources.Repositories;

namespace RawResources
{
    public interface IRawContentManager
    {
        public IRawContentRepository<GraphicDefinition> GraphicRepository { get; }

        public IRawContentRepository<SoundDefinition> SoundRepository { get; }

        public IRawContentRepository<FontDefinition> FontRepository { get; }

        public IRawContentRepository<PlayerDefinition> PlayerRepository { get; }

        public IRawContentRepository<LevelDefinition> LevelRepository { get; }

        public IRawContentRepository<WeaponDefinition> WeaponRepository { get; }

        public IRawContentRepository<PickupDefinition> PickupRepository { get; }

        public IRawContentRepository<AmmoTypeDefinition> AmmoTypeRepository { get; }
        
        public IRawContentRepository<EnemyDefinition> EnemyRepository { get; }

        /// <summary>
        /// Unlike each repository's Save, this takes no filename and returns a bool reporting the
        /// outcome.
        /// </summary>
        public bool Save();
    }
}
