/*
 * Shows a fixed image as one UI quad whose texture is looked up by name and whose quad is built
 * once in the constructor. When the texture is not found no quad exists, so Draw draws nothing;
 * Update has no effect.
 */
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Controls
{
    public class ImageControl : IControl
    {
        private readonly GraphicsDevice graphicsDevice;

        private Quad? quad;
        private readonly float depth;

        public ImageControl(MyGame game, string textureName, Vector2 absolutePoint1, Vector2 absolutePoint2, float depth)
        {
            graphicsDevice = game.GraphicsDevice;
            var quadHelper = new QuadHelper(game.GraphicsDevice);
            this.depth = depth;

            Texture? texture = game.TextureManager.GetTextureByName(textureName);
            if (texture != null)
            {
                // The two points are handed over unchanged, so their order and placement are the
                // caller's choice.
                quad = quadHelper.MakeQuadForUIFromAbsolute(texture, absolutePoint1, absolutePoint2, this.depth);
            }
        }

        public void Draw()
        {
            if (quad != null)
            {
                graphicsDevice.DrawQuadRelative(quad);
            }
        }

        public void Update(InputState inputState)
        {
            return;
        }
    }
}
