/*
 * Turns an ammo type key into an AmmoType model by fetching its definition from the raw content
 * manager's AmmoTypeRepository.
 */
using FirstPersonShooter.Models;
using RawResources;
using RawResources.Models.Items;

namespace FirstPersonShooter.Factories
{
    public class AmmoTypeFactory
    {
        #region fields

        private readonly IRawContentManager rawContentManager;

        #endregion

        #region ctor

        public AmmoTypeFactory(IRawContentManager rawContentManager)
        {
            this.rawContentManager = rawContentManager;
        }

        #endregion

        #region public

        /// <summary>
        /// Builds a new AmmoType on every successful call, with nothing cached, and returns null
        /// when the repository yields no definition for the key.
        /// </summary>
        public AmmoType? GetAmmoType(int ammoTypeKey)
        {
            var ammoTypeDefinition = this.rawContentManager.AmmoTypeRepository.GetContent(ammoTypeKey);
            if (ammoTypeDefinition != null)
                return new AmmoType(ammoTypeDefinition);

            return null;
        }

        #endregion
    }
}
