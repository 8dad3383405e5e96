/*
 * Draws a cursor image that follows the mouse, rebuilding its quad from InputState.MousePosition
 * on every Update. The quad is a fixed 32 by 32 square whose corner sits at the mouse point. When
 * the texture is not found, GetQuad returns null and nothing is drawn.
 */
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Controls
{
    public class MouseCursorControl : IControl
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly QuadHelper quadHelper;
        private Texture? texture;

        private Quad? quad;
        private Vector2 absolutePoint;

        private readonly float depth;

        private readonly float width = 32;
        private readonly float height = 32;

        public MouseCursorControl(MyGame game, string textureName, Vector2 absolutePoint, float depth)
        {
            graphicsDevice = game.GraphicsDevice;
            quadHelper = new QuadHelper(game.GraphicsDevice);
            this.depth = depth;

            texture = game.TextureManager.GetTextureByName(textureName);
            this.absolutePoint = absolutePoint;

            quad = GetQuad();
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
            this.absolutePoint = inputState.MousePosition;
            quad = GetQuad();
        }

        private Quad? GetQuad()
        {
            if (texture == null)
            {
                return null;
            }

            // The square extends right and downward from the mouse point: (200, 300) gives a
            // second corner of (232, 268).
            Vector2 absolutePoint2 = new Vector2(absolutePoint.X + width, absolutePoint.Y - height);
            return quadHelper.MakeQuadForUIFromAbsolute(texture, absolutePoint, absolutePoint2, depth);
        }
    }
}
