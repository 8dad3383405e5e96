/*
 * Turns text into cached textures. Load maps each font quick name to a file path under the Content
 * folder. RenderString looks that name up, loads the font family into a shared FontCollection on
 * first use, draws the text onto an RGBA image, flips it vertically, copies the pixels into a byte
 * array and has the graphics device create a texture handle from them. Each result is stored under
 * a key built from font, size, colour and text, so a repeated call returns the same Texture object
 * without drawing again. Load must have registered a font name before RenderString uses it.
 */
using RawResources.Models.Resources;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace GameEngine.Graphics
{
    public class FontRenderer
    {
        private readonly string executingPath;
        private readonly GraphicsDevice graphicsDevice;
        /// <summary>
        /// Entries are never removed, so each distinct combination of text, font, size and colour
        /// adds one texture for the renderer's lifetime.
        /// </summary>
        private IDictionary<string, Texture> renderedText;
        private FontCollection fonts;
        private IDictionary<string, string> filesByQuickName;

        /// <summary>
        /// Constructor
        /// </summary>
        public FontRenderer(GraphicsDevice graphicsDevice, string executingPath)
        {
            this.executingPath = executingPath;
            this.graphicsDevice = graphicsDevice;
            filesByQuickName = new Dictionary<string, string>();
            renderedText = new Dictionary<string, Texture>();
            fonts = new FontCollection();
        }

        /// <summary>
        /// Load the given font definitions
        /// </summary>
        public void Load(IEnumerable<FontDefinition> fontDefinitions)
        {
            foreach (var font in fontDefinitions)
            {
                // Dictionary.Add throws on a quick name that is already present, including one
                // added by an earlier Load call.
                filesByQuickName.Add(font.QuickName, executingPath + "Content" + Path.DirectorySeparatorChar + font.Filename);
            }
        }

        /// <summary>
        /// Take the given text and convert it to a texture
        /// </summary>
        public Texture RenderString(string fontName, string text, int fontSize, byte r, byte g, byte b)
        {
            // Is the text already rendered
            string keyName = fontName + fontSize.ToString("000") + r.ToString("000") + g.ToString("000") + b.ToString("000") + text;
            if (renderedText.ContainsKey(keyName))
            {
                return renderedText[keyName];
            }

            var filename = filesByQuickName[fontName];

            FontFamily fontFamily;
            if (fonts.TryGet(filename, out fontFamily))
            {
                fontFamily = fonts.Get(filename);
            }
            else
            {
                fontFamily = fonts.Add(filename);
            }

            // The image size is a rough bound: fontSize 20 with "AB\nC" gives width 20 * 4 = 80
            // and, with one newline, height 20 + 20 * 1 * 2 = 60. Empty text gives width 0, which
            // is raised to 1.
            int width = fontSize * text.Length;
            int height = fontSize + fontSize * GetNumLines(text) * 2;
            if (width == 0)
            {
                width = 1;
            }

            Font font = new Font(fontFamily, fontSize);
            SixLabors.ImageSharp.Color color = SixLabors.ImageSharp.Color.FromRgb(r, g, b);
            PointF location = new PointF(0, 0);

            using var image = new Image<Rgba32>(width, height);
            image.Mutate(x => x.DrawText(text, font, color, location));
            image.Mutate(x => x.Flip(FlipMode.Vertical));
            var bytes = ConvertRGBABufferToByteArray(image.Frames[0]);
            var handle = graphicsDevice.CreateTextureHandle(bytes, width, height);
            Texture tempTexture = new Texture(-1, width, height, bytes, handle, true);
            renderedText.Add(keyName, tempTexture);
            return tempTexture;
        }

        private int GetNumLines(string text)
        {
            return text.Count(x => x == '\n');
        }

        /// <summary>
        /// Convert an rgba pixel buffer to a byte array
        /// </summary>
        private byte[] ConvertRGBABufferToByteArray(ImageFrame<Rgba32> imageFrame)
        {
            // Pixels are copied row by row, four bytes each in R, G, B, A order, so pixel (i, j)
            // starts at (j * Width + i) * 4. Because the image was flipped, the first row copied
            // is the text's bottom row.
            byte[] bytes = new byte[imageFrame.Width * imageFrame.Height * 4];
            var buffer = imageFrame.PixelBuffer;
            int location = 0;
            for (int j = 0; j < imageFrame.Height; j++)
            {
                for (int i = 0; i < imageFrame.Width; i++)
                {
                    bytes[location] = buffer[i, j].R;
                    location++;
                    bytes[location] = buffer[i, j].G;
                    location++;
                    bytes[location] = buffer[i, j].B;
                    location++;
                    bytes[location] = buffer[i, j].A;
                    location++;
                }
            }
            return bytes;
        }
    }
}
