/*
 * Shows a prerendered text texture anchored at its upper-left corner, with Y growing upward.
 * SetRenderedText may be called again to swap the text; it replaces the quad and keeps the anchor
 * and depth. Update does nothing.
 */
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Controls
{
    public class LabelControl : IControl
    {
        private readonly GraphicsDevice graphicsDevice;
        private QuadHelper quadHelper;

        private Vector2 upperLeftCorner;

        private Quad?quad;
        private readonly float depth;

        public LabelControl(MyGame game, Texture renderedText, Vector2 upperLeftCorner, float depth)
        {
            graphicsDevice = game.GraphicsDevice;
            quadHelper = new QuadHelper(game.GraphicsDevice);
            this.depth = depth;

            this.upperLeftCorner = upperLeftCorner;

            SetRenderedText(renderedText);
        }

        public void SetRenderedText(Texture renderedText)
        {
            // The quad hangs down from the anchor by the texture size: anchor (20, 100) with an 80
            // by 12 texture spans (20, 88) to (100, 100).
            float x1 = upperLeftCorner.X;
            float y1 = upperLeftCorner.Y - renderedText.Height;
            Vector2 point1 = new Vector2(x1, y1);

            float x2 = x1 + renderedText.Width;
            float y2 = y1 + renderedText.Height;
            Vector2 point2 = new Vector2(x2, y2);

            quad = quadHelper.MakeQuadForUIFromAbsolute(renderedText, point1, point2, depth);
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
