// Stand-in for the one member of SixLabors.ImageSharp.Drawing that the engine calls (DrawText),
// which is not used here for its licence: the text is rasterised by SkiaSharp from the font's
// own file and composited onto the ImageSharp image.
using SixLabors.Fonts;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Processing.Processors;
using SkiaSharp;

namespace SixLabors.ImageSharp.Drawing.Processing
{
    public static class DrawTextExtensions
    {
        /// <summary>
        /// Draws the text with its top left at the location, in the colour and at the size (in
        /// pixels) of the font given, one line per '\n'.
        /// </summary>
        public static IImageProcessingContext DrawText(this IImageProcessingContext source, string text, Font font, Color color, PointF location)
        {
            return source.ApplyProcessor(new DrawTextProcessor(text, font, color, location));
        }

        private sealed class DrawTextProcessor : IImageProcessor
        {
            private readonly string text;
            private readonly Font font;
            private readonly Color color;
            private readonly PointF location;

            public DrawTextProcessor(string text, Font font, Color color, PointF location)
            {
                this.text = text;
                this.font = font;
                this.color = color;
                this.location = location;
            }

            /// <summary>
            /// The stub ignores sourceRectangle and always works on the whole image; ImageSharp's
            /// processors keep to the rectangle they are given.
            /// </summary>
            public IImageProcessor<TPixel> CreatePixelSpecificProcessor<TPixel>(Configuration configuration, Image<TPixel> source, Rectangle sourceRectangle)
                where TPixel : unmanaged, IPixel<TPixel>
            {
                return new DrawTextProcessor<TPixel>(this, source);
            }

            /// <summary>How much each pixel is covered by the text, from 0 to 255.</summary>
            public byte[,] Rasterise(int width, int height)
            {
                // The stub draws only fonts whose family was loaded from a file, throwing
                // otherwise, and always uses the family's first file whatever the font's style.
                // ImageSharp's DrawText draws any loaded font, including one read from a stream,
                // in that font's own style.
                if (!font.Family.TryGetPaths(out IEnumerable<string> paths) || !paths.Any())
                {
                    throw new InvalidOperationException("The font " + font.Name + " was not loaded from a file");
                }

                using SKTypeface typeface = SKTypeface.FromFile(paths.First());
                using SKPaint paint = new SKPaint { Typeface = typeface, TextSize = font.Size, IsAntialias = true, Color = SKColors.White };
                using SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                using (SKCanvas canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    SKFontMetrics metrics = paint.FontMetrics;
                    float lineHeight = metrics.Descent - metrics.Ascent + metrics.Leading;
                    string[] lines = text.Split('\n');
                    for (int i = 0; i < lines.Length; i++)
                    {
                        canvas.DrawText(lines[i], location.X, location.Y - metrics.Ascent + i * lineHeight, paint);
                    }
                }

                byte[,] coverage = new byte[width, height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        coverage[x, y] = bitmap.GetPixel(x, y).Alpha;
                    }
                }
                return coverage;
            }

            public Rgba32 Colour => color.ToPixel<Rgba32>();
        }

        private sealed class DrawTextProcessor<TPixel> : IImageProcessor<TPixel>
            where TPixel : unmanaged, IPixel<TPixel>
        {
            private readonly DrawTextProcessor definition;
            private readonly Image<TPixel> image;

            public DrawTextProcessor(DrawTextProcessor definition, Image<TPixel> image)
            {
                this.definition = definition;
                this.image = image;
            }

            /// <summary>Blends the colour over each pixel by the text's coverage there.</summary>
            public void Execute()
            {
                byte[,] coverage = definition.Rasterise(image.Width, image.Height);
                Rgba32 colour = definition.Colour;
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        float alpha = coverage[x, y] * colour.A / (255f * 255f);
                        if (alpha <= 0) { continue; }

                        Rgba32 under = default;
                        image[x, y].ToRgba32(ref under);
                        float underAlpha = under.A / 255f;
                        float outAlpha = alpha + underAlpha * (1 - alpha);
                        Rgba32 result = new Rgba32(
                            (byte)Math.Round((colour.R * alpha + under.R * underAlpha * (1 - alpha)) / outAlpha),
                            (byte)Math.Round((colour.G * alpha + under.G * underAlpha * (1 - alpha)) / outAlpha),
                            (byte)Math.Round((colour.B * alpha + under.B * underAlpha * (1 - alpha)) / outAlpha),
                            (byte)Math.Round(outAlpha * 255));
                        TPixel pixel = default;
                        pixel.FromRgba32(result);
                        image[x, y] = pixel;
                    }
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
