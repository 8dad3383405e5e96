/*
 * Builds a Pickup from a pickup definition key and a position. It returns null when either the
 * definition or its texture cannot be found.
 */
using FirstPersonShooter.Models;
using GameEngine.Graphics;
using RawResources;
using System.Numerics;

namespace FirstPersonShooter.Factories
{
    public class PickupFactory
    {
        private readonly IRawContentManager rawContentManager;
        private readonly TextureManager textureManager;

        public PickupFactory(IRawContentManager rawContentManager, TextureManager textureManager)
        {
            this.rawContentManager = rawContentManager;
            this.textureManager = textureManager;
        }

        public Pickup? GetPickup(int pickupTypeKey, Vector3 position)
        {
            RawResources.Models.Items.PickupDefinition? pickupDefinition = rawContentManager.PickupRepository.GetContent(pickupTypeKey);
            if (pickupDefinition != null)
            {
                Texture? texture = textureManager.GetTextureByKey(pickupDefinition.TextureKey);
                if (texture != null)
                {
                    // The definition object itself is handed to the Pickup along with its resolved
                    // texture.
                    return new Pickup(pickupDefinition, texture, position);
                }
            }
            return null;
        }
    }
}
