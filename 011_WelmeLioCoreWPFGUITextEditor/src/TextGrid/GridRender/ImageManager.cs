/*
 * Turns a cell's image source into a SkiaSharp image. Skia images pass through unchanged, and WPF
 * image sources are rendered to a bitmap at the requested size. String names are looked up as
 * application resources, rendered once, and cached by name. Clear empties the cache.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SkiaSharp;
using SkiaSharp.Views.WPF;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender
{
    public class ImageManager
    {
        private readonly Dictionary<string, SKImage> _imageCache = new Dictionary<string, SKImage>();

        internal ImageManager() { }
        public SKImage ResolveImage(object source, double width, double height)
        {
            if (source is SKImage skImage) return skImage;

            if (source is ImageSource drawingImage) return ToBitmapSource(drawingImage, width, height).ToSKImage();

            if (source is string imageName && !string.IsNullOrEmpty(imageName))
            {
                // The cache key is only the name, so a later request for the same name at a
                // different size returns the image at the first size.
                if (_imageCache.TryGetValue(imageName, out skImage)) return skImage;

                // The name comes from the cell, so an unknown name gives no image (a blank bitmap)
                // rather than an exception.
                drawingImage = Application.Current.TryFindResource(source) as ImageSource;
                skImage = ToBitmapSource(drawingImage, width, height).ToSKImage();
                _imageCache[imageName] = skImage;
                return skImage;
            }

            // Any other input, including null and an empty string, gives null.
            return null!;
        }
        public void Clear()
        {
            _imageCache.Clear();
        }
        private static BitmapSource ToBitmapSource(ImageSource drawingImage, double width, double height)
        {
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(drawingImage, new Rect(new Point(0.0, 0.0), new Size(width, height)));
                drawingContext.Close();
            }

            // Sizes are truncated to whole pixels at 96 DPI, so 20.7 × 16.2 gives a 20 × 16
            // bitmap.
            var bitmapRenderer = new RenderTargetBitmap((int)width, (int)height, 96.0, 96.0, PixelFormats.Pbgra32);
            bitmapRenderer.Render(drawingVisual);

            return bitmapRenderer;
        }
    }
}
