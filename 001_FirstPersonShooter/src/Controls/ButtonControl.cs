/*
 * Implements a menu button drawn as three stacked quads: a border, an inset background whose
 * texture follows the click and focus state, and a centred text image rendered once in the
 * constructor. Y grows upward, so the upper-left corner carries the larger Y, as ContainsPosition
 * expects. Update, called once per frame, rebuilds the background, starts a click when the focused
 * button sees Use, Jump or Shoot, plays the click sound and raises Click twelve updates later.
 * Nothing here sets IsFocused to true; it is set through its public setter.
 */
using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using GameEngine.Input;
using System.Numerics;

namespace FirstPersonShooter.Controls
{
    public class ButtonControl : IControl
    {
        public delegate void ClickEvent();

        private readonly SoundManager soundManager;
        private readonly GraphicsDevice graphicsDevice;
        private readonly QuadHelper quadHelper;
        private readonly float depth;

        /// <summary>
        /// Any of these may be missing from the texture manager; a missing one leaves its quad
        /// unset, and Draw then skips it.
        /// </summary>
        private Texture? backgroundTexture;
        private Texture? activeBackgroundTexture;
        private Texture? clickedBackgroundTexture;
        private Texture? borderTexture;
        private Texture renderedText;

        private Vector2 upperLeftCorner;
        private Vector2 lowerRightCorner;

        private Quad? textQuad;
        private Quad? borderQuad;
        private Quad? backgroundQuad;

        private int clickTicks;

        public bool IsFocused { get; set; }
        public bool IsClicked { get; set; }

        public event ClickEvent? Click;

        public ButtonControl(MyGame game, string text, Vector2 upperLeftCorner, Vector2 lowerRightCorner, float depth)
        {
            IsFocused = false;
            IsClicked = false;

            soundManager = game.SoundManager;
            graphicsDevice = game.GraphicsDevice;
            quadHelper = new QuadHelper(game.GraphicsDevice);
            this.depth = depth;

            this.upperLeftCorner = upperLeftCorner;
            this.lowerRightCorner = lowerRightCorner;

            renderedText = game.FontRenderer.RenderString("kongtext", text, 16, 154, 200, 232);
            backgroundTexture = game.TextureManager.GetTextureByName("graphics/ui/button-background.png");
            activeBackgroundTexture = game.TextureManager.GetTextureByName("graphics/ui/button-background-active.png");
            clickedBackgroundTexture = game.TextureManager.GetTextureByName("graphics/ui/button-background-clicked.png");
            borderTexture = game.TextureManager.GetTextureByName("graphics/ui/button-border.png");

            clickTicks = 0;

            // The corners must be stored before these calls because every quad is built from them;
            // the first background uses the initial state, neither focused nor clicked.
            SetBorderQuad();
            SetBackgroundQuad();
            SetTextQuad();
        }

        private void SetBorderQuad()
        {
            if (borderTexture != null)
            {
                // The border gets depth + 0.1, the background depth and the text depth - 0.1, so
                // the three layers never share a depth.
                borderQuad = quadHelper.MakeQuadForUIFromAbsolute(borderTexture, upperLeftCorner, lowerRightCorner, depth + 0.1f);
            }
        }

        private void SetBackgroundQuad()
        {
            Texture? backgroundTextureToUse = null;
            if (IsClicked)
            {
                backgroundTextureToUse = clickedBackgroundTexture;
            }
            else if (IsFocused)
            {
                backgroundTextureToUse = activeBackgroundTexture;
            }
            else
            {
                backgroundTextureToUse = backgroundTexture;
            }
            if (backgroundTextureToUse != null)
            {
                // Insets the background one unit from each edge so the border shows around it:
                // corners (10, 50) and (110, 20) give a background from (11, 49) to (109, 21).
                float x1 = upperLeftCorner.X + 1;
                float y1 = upperLeftCorner.Y - 1;
                Vector2 point1 = new Vector2(x1, y1);

                float x2 = lowerRightCorner.X - 1;
                float y2 = lowerRightCorner.Y + 1;
                Vector2 point2 = new Vector2(x2, y2);

                backgroundQuad = quadHelper.MakeQuadForUIFromAbsolute(backgroundTextureToUse, point1, point2, depth);
            }
        }

        private void SetTextQuad()
        {
            // Centres the text image: corners (10, 50) and (110, 20) give centre (60, 35), so a 64
            // by 16 image spans (28, 27) to (92, 43).
            float centerX = upperLeftCorner.X + ((lowerRightCorner.X - upperLeftCorner.X) / 2);
            float centerY = lowerRightCorner.Y + ((upperLeftCorner.Y - lowerRightCorner.Y) / 2);

            float x1 = centerX - (renderedText.Width / 2);
            float y1 = centerY - (renderedText.Height / 2);
            Vector2 point1 = new Vector2(x1, y1);

            float x2 = centerX + (renderedText.Width / 2);
            float y2 = centerY + (renderedText.Height / 2);
            Vector2 point2 = new Vector2(x2, y2);

            textQuad = quadHelper.MakeQuadForUIFromAbsolute(renderedText, point1, point2, depth - 0.1f);
        }

        public void Draw()
        {
            if (borderQuad != null)
            {
                graphicsDevice.DrawQuadRelative(borderQuad);
            }
            if (backgroundQuad != null)
            {
                graphicsDevice.DrawQuadRelative(backgroundQuad);
            }
            if (textQuad != null)
            {
                graphicsDevice.DrawQuadRelative(textQuad);
            }
        }

        public void Update(InputState inputState)
        {
            // The rebuild happens before the state changes below, so a click started in this
            // update shows the clicked texture only from the next update.
            SetBackgroundQuad();

            // While a click runs, held input cannot restart it; after Click fires, input still
            // held while focused starts a new click on the next update.
            if (IsFocused && !IsClicked)
            {
                if (inputState.Use || inputState.Jump || inputState.Shoot)
                {
                    IsClicked = true;
                    clickTicks = 0;
                }
            }
            if (IsClicked)
            {
                if (clickTicks == 0)
                {
                    var soundToPlay = soundManager.GetSoundByName("sounds/button-click.wav");
                    if (soundToPlay != null)
                    {
                        soundToPlay.Play();
                    }
                }
                clickTicks += 1;
                // The update that starts the click plays the sound at zero and counts to 1; the
                // twelfth counts to 12, clears IsClicked and then raises Click.
                if (clickTicks >= 12)
                {
                    IsClicked = false;
                    if (Click != null)
                    {
                        Click();
                    }
                }
            }
        }

        public bool ContainsPosition(Vector2 point)
        {
            // Edges are inclusive, and Y must lie between the lower-right and upper-left values.
            if (point.X >= upperLeftCorner.X && point.X <= lowerRightCorner.X && point.Y >= lowerRightCorner.Y && point.Y <= upperLeftCorner.Y)
            {
                return true;
            }
            return false;
        }
    }
}
