/*
 * Loads raster images and SVGs with SkiaSharp, turns SVG pictures into bitmaps, and encodes
 * bitmaps to files or streams, optionally shrunk so the longest edge fits a limit and optionally
 * cropped. Each file-name overload opens a FileStream and hands off to its stream overload, which
 * does the work. The scaled savers pick a factor and pass it to a thumb saver, or call the plain
 * saver when no shrinking is needed; these savers clear the canvas as IsTransparent decides before
 * drawing, and all savers encode at quality 90. The unsafe helpers read 32-bit pixels directly, to
 * blank one color and to find uniform margins around the content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SkiaSharp;
using Svg.Skia;


namespace WelmeLio.Core.Rendering.Imaging {
    public static class SkiaHelper {
        /// <summary>
        /// Opens the file with FileShare.None, so the open fails while another handle holds the
        /// file; the stream is closed once decoding returns.
        /// </summary>
        public static SKBitmap LoadImage(string fileName) {
            using (Stream ins = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None)) {
                return LoadImage(ins);
            }
        }

        /// <summary>
        /// Returns whatever SKBitmap.Decode yields and leaves the stream open, so the caller still
        /// owns it.
        /// </summary>
        public static SKBitmap LoadImage(Stream sourceStream) {
            return SKBitmap.Decode(sourceStream);

        }

        public static SKSvg LoadSVG(string fileName) {
            using (Stream ins = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None)) {
                return LoadSVG(ins);
            }
        }
        /// <summary>
        /// Callers should check Picture, because both rasterizers below treat a null Picture as a
        /// blank 100 by 100 image.
        /// </summary>
        public static SKSvg LoadSVG(Stream sourceStream) {
            SKSvg skSrc = new SKSvg();
            skSrc.Load(sourceStream);
            return skSrc;
        }


        public static SKBitmap ToBitmap(this SKSvg svg) {
            // The bitmap size is the picture's cull rectangle truncated to whole pixels, or 100 by
            // 100 when there is no picture.
            var scaledWidth = (int)(svg.Picture?.CullRect.Width ?? 100);
            var scaledHeight = (int)(svg.Picture?.CullRect.Height ?? 100);
            SKBitmap bm = new SKBitmap(scaledWidth, scaledHeight, SKColorType.Bgra8888, SKAlphaType.Unpremul);


            using (SKCanvas canvas = new SKCanvas(bm)) {
                // The scale makes up for that truncation: a picture 100.5 wide gives 100 / 100.5,
                // about 0.995. Taking the smaller of the two axis ratios keeps the aspect, so the
                // drawing fits inside the whole-pixel bitmap.
                var scaleX = scaledWidth / (svg.Picture?.CullRect.Width ?? 100);
                var scaleY = scaledHeight / (svg.Picture?.CullRect.Height ?? 100);
                var scale = Math.Min(scaleX, scaleY);
                var matrix = SKMatrix.CreateScale(scale, scale);



                // Clearing to transparent leaves every area the picture does not cover at zero
                // alpha.
                canvas.Clear(SKColors.Transparent);

                if (svg.Picture != null) canvas.DrawPicture(svg.Picture, ref matrix);

            }

            return bm;
        }
        /// <summary>
        /// Rasterizes with the longest edge capped at biggestEdge, and pictures already within the
        /// cap keep factor 1. For a 400 by 300 picture and biggestEdge 200, the factor is 0.5 and
        /// the bitmap is 200 by 150; Math.Ceiling rounds fractional sizes up so the scaled drawing
        /// is not cut off.
        /// </summary>
        public static SKBitmap ToBitmapScaled(this SKSvg svg, int biggestEdge) {
            var scaledWidth = (int)(svg.Picture?.CullRect.Width ?? 100);
            var scaledHeight = (int)(svg.Picture?.CullRect.Height ?? 100);
            float factor = 1;
            var largest = scaledWidth > scaledHeight ? scaledWidth : scaledHeight;
            if (largest > biggestEdge) {
                factor = (float)biggestEdge / largest;
                scaledWidth = (int)Math.Ceiling(scaledWidth * factor);
                scaledHeight = (int)Math.Ceiling(scaledHeight * factor);
            }

            SKBitmap bm = new SKBitmap(scaledWidth, scaledHeight, SKColorType.Bgra8888, SKAlphaType.Unpremul);


            using (SKCanvas canvas = new SKCanvas(bm)) {
                var matrix = SKMatrix.CreateScale(factor, factor);

                canvas.Clear(SKColors.Transparent);

                if (svg.Picture != null) canvas.DrawPicture(svg.Picture, ref matrix);

            }

            return bm;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file.
        /// </summary>
        public static void SaveImage(this SKBitmap bitMap, string fileName, SKEncodedImageFormat targetFormat) {
            using (Stream outs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                SaveImage(bitMap, outs, targetFormat);
            }
        }

        /// <summary>
        /// Encodes with quality 90, a value the lossy formats use.
        /// </summary>
        public static void SaveImage(this SKBitmap bitMap, Stream outputStream, SKEncodedImageFormat targetFormat) {
            using (var image = SKImage.FromBitmap(bitMap)) {
                using (var data = image.Encode(targetFormat, 90)) {
                    data.SaveTo(outputStream);
                }
            }
        }

        public static void SaveImageScaled(this SKBitmap bitMap, string fileName, SKEncodedImageFormat targetFormat, int biggestEdge) {
            using (Stream outs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                SaveImageScaled(bitMap, outs, targetFormat, biggestEdge);
            }
        }
        /// <summary>
        /// A 1000 by 500 bitmap with biggestEdge 250 gives factor 0.25 and a 250 by 125 thumbnail.
        /// A bitmap at or below the limit is encoded at its own size.
        /// </summary>
        public static void SaveImageScaled(this SKBitmap bitMap, Stream outputStream, SKEncodedImageFormat targetFormat, int biggestEdge) {
            var largest = bitMap.Width > bitMap.Height ? bitMap.Width : bitMap.Height;
            if (largest > biggestEdge) {
                float factor = (float)biggestEdge / largest;
                SaveImageThumb(bitMap, outputStream, targetFormat, factor);
            }
            else {
                SaveImage(bitMap, outputStream, targetFormat);
            }
        }
        /// <summary>
        /// The target size is the source size times resizeFactor, rounded to the nearest pixel, and
        /// the canvas matrix scales the bitmap drawn at the origin to that size. Formats that
        /// IsTransparent reports as opaque get a white background, so transparent source pixels are
        /// flattened onto white.
        /// </summary>
        public static void SaveImageThumb(this SKBitmap bitMap, Stream outputStream, SKEncodedImageFormat targetFormat, float resizeFactor) {
            using (SKBitmap scaledBitmap = new SKBitmap((int)Math.Round(bitMap.Width * resizeFactor), (int)Math.Round(bitMap.Height * resizeFactor), SKColorType.Bgra8888, SKAlphaType.Premul)) {
                using (SKCanvas canvas = new SKCanvas(scaledBitmap)) {
                    var matrix = SKMatrix.CreateScale(resizeFactor, resizeFactor);
                    canvas.SetMatrix(matrix);
                    if (IsTransparent(targetFormat)) canvas.Clear(SKColors.Transparent);
                    else canvas.Clear(SKColors.White);

                    canvas.DrawBitmap(bitMap, 0, 0);
                    canvas.ResetMatrix();
                }
                using (var image = SKImage.FromBitmap(scaledBitmap)) {
                    using (var data = image.Encode(targetFormat, 90)) {
                        data.SaveTo(outputStream);
                    }
                }

            }
        }

        /// <summary>
        /// Saves image to file cropped to cropSource and scaled down so its longest edge is at most biggestEdge
        /// </summary>
        /// <param name="bitMap"></param>
        /// <param name="fileName"></param>
        /// <param name="targetFormat"></param>
        /// <param name="biggestEdge"></param>
        /// <param name="cropSource"></param>
        /// <param name="sourceTransparent"></param>
        public static void SaveImageScaledCropped(this SKBitmap bitMap, string fileName, SKEncodedImageFormat targetFormat, int biggestEdge, SKRect cropSource, SKColor sourceTransparent) {
            using (Stream outs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                SaveImageScaledCropped(bitMap, outs, targetFormat, biggestEdge, cropSource ,  sourceTransparent);
            }
        }
        public static void SaveImageScaledCropped(this SKBitmap bitMap, Stream outputStream, SKEncodedImageFormat targetFormat, int biggestEdge, SKRect cropSource, SKColor sourceTransparent) {

            // The source rectangle is the whole bitmap clipped to cropSource. An empty cropSource
            // means no crop, and a crop reaching past the edges is cut back to the bitmap.
            SKRect rectSource = SKRect.Create(bitMap.Width, bitMap.Height);
            if(!cropSource.IsEmpty) {
                rectSource.Intersect(cropSource);
            }
            var  largest = rectSource.Width > rectSource.Height ? rectSource.Width : rectSource.Height;
            if (largest > biggestEdge) {
                // largest is a float, so the division is done in floating point: an 800 by 400
                // crop with biggestEdge 200 gives 0.25. The callees receive cropSource, not
                // rectSource, and clip it again themselves.
                float factor = (float)(biggestEdge / largest);
                SaveImageThumbCropped(bitMap, outputStream, targetFormat, factor, cropSource, sourceTransparent);
            }
            else {
                SaveImageCropped(bitMap, outputStream, targetFormat,cropSource, sourceTransparent);
            }
        }

        /// <summary>
        /// Copies the clipped source rectangle one-to-one into a bitmap of the same size, truncated
        /// to whole pixels, over a background chosen by IsTransparent.
        /// </summary>
        public static void SaveImageCropped(this SKBitmap bitMap, Stream outputStream, SKEncodedImageFormat targetFormat, SKRect  cropSource, SKColor sourceTransparent) {
            SKPaint paint = new SKPaint() ;
        SKRect rectSource = SKRect.Create(bitMap.Width, bitMap.Height);
            if(!cropSource.IsEmpty) {
                rectSource.Intersect(cropSource);
            }
            using (SKBitmap scaledBitmap = new SKBitmap((int)rectSource.Width, (int)rectSource.Height, SKColorType.Bgra8888, SKAlphaType.Premul)) {
                    using (SKCanvas canvas = new SKCanvas(scaledBitmap)) {
                    SKRect rectDest = SKRect.Create(scaledBitmap.Width, scaledBitmap.Height);
                    if (IsTransparent(targetFormat)) canvas.Clear(SKColors.Transparent);
                    else canvas.Clear(SKColors.White);
                    canvas.DrawBitmap(bitMap, rectSource, rectDest,paint);
                    }
                    using (var image = SKImage.FromBitmap(scaledBitmap)) {
                        using (var data = image.Encode(targetFormat, 90)) {
                            data.SaveTo(outputStream);
                        }
                    }

                }

        }
 
        /// <summary>
        /// Works like SaveImageCropped, but the destination is the clipped source size times
        /// resizeFactor, rounded. DrawBitmap with separate source and destination rectangles does
        /// the scaling, so no canvas matrix is needed.
        /// </summary>
        public static void SaveImageThumbCropped(this SKBitmap bitMap, Stream outputStream, SKEncodedImageFormat targetFormat, float resizeFactor, SKRect cropSource, SKColor sourceTransparent) {
            SKPaint paint = new SKPaint();
            SKRect rectSource = SKRect.Create(bitMap.Width, bitMap.Height);
            if (!cropSource.IsEmpty) {
                rectSource.Intersect(cropSource);
            }
            using (SKBitmap scaledBitmap = new SKBitmap((int)Math.Round(rectSource.Width * resizeFactor), (int)Math.Round(rectSource.Height * resizeFactor), SKColorType.Bgra8888, SKAlphaType.Premul)) {
                using (SKCanvas canvas = new SKCanvas(scaledBitmap)) {
                    SKRect rectDest = SKRect.Create(scaledBitmap.Width, scaledBitmap.Height);
                    if (IsTransparent(targetFormat)) canvas.Clear(SKColors.Transparent);
                    else canvas.Clear(SKColors.White);
                    canvas.DrawBitmap(bitMap, rectSource , rectDest, paint);
                }
                using (var image = SKImage.FromBitmap(scaledBitmap)) {
                    using (var data = image.Encode(targetFormat, 90)) {
                        data.SaveTo(outputStream);
                    }
                }

            }
        }




        /// <summary>
        /// Decides the clear color for the savers. Ico, Png, Wbmp and Webp return true and keep a
        /// transparent background; every other format, including any not listed, gets white.
        /// </summary>
        public static bool IsTransparent(SKEncodedImageFormat imageFormat) {
            switch (imageFormat) {
                case SKEncodedImageFormat.Bmp:
                    return false;
                case SKEncodedImageFormat.Gif:
                    return false;
                case SKEncodedImageFormat.Ico:
                    return true;
                case SKEncodedImageFormat.Jpeg:
                    return false;
                case SKEncodedImageFormat.Png:
                    return true;
                case SKEncodedImageFormat.Wbmp:
                    return true;
                case SKEncodedImageFormat.Webp:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only 32-bit RGBA and BGRA bitmaps are handled; any other color type returns with the
        /// bitmap unchanged.
        /// </summary>
        public static unsafe void MakeColorTransparent(SKBitmap bitmap, SKColor colorFind) {

            
            if (bitmap.ColorType != SKColorType.Rgba8888 && bitmap.ColorType != SKColorType.Bgra8888) return;

            uint colFind;
            // SKColor casts to 0xAARRGGBB, which matches the bytes of a Bgra8888 pixel read as a
            // little-endian uint. For Rgba8888, red and blue are swapped first so that the packed
            // value matches the pixel as it sits in memory.
            if (bitmap.ColorType == SKColorType.Rgba8888) {
                colFind = (uint)new SKColor(colorFind.Blue, colorFind.Green, colorFind.Red, colorFind.Alpha);
            }
            else {
                colFind = (uint)colorFind;
            }

            // Pixels are addressed as row * Width + col, so each row is taken to be exactly Width
            // pixels long. A matching pixel is set to 0, which clears every channel including
            // alpha. The comparison is exact, so colors that are only close to colorFind stay as
            // they are.
            var basePtr = (uint*)bitmap.GetPixels().ToPointer();

            for (var row = 0; row < bitmap.Height; row++) {
                for (var col = 0; col < bitmap.Width; col++) {
                    var P = basePtr + (bitmap.Width * row) + col;
                    if (*P == colFind) {
                        *P = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Find wide of whitespace or empty transparent pixels around an SKBitmap
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns>returns the rectangle of the real image.  The whitespace is outside the rectangle</returns>
        public static unsafe SKRect GetWhiteSpaceMargins(SKBitmap bitmap, out SKColor colorBackGround) {
            // The bounds start as the whole bitmap. An unsupported color type returns them
            // unchanged, with an Empty background color.
            int top = 0;
            int bottom = bitmap.Height;
            int left = 0;
            int right = bitmap.Width;

            colorBackGround = SKColor.Empty;

            if (bitmap.ColorType != SKColorType.Rgba8888 && bitmap.ColorType != SKColorType.Bgra8888) return new SKRect(left, top, right, bottom);

            var w = bitmap.Width;
            var h = bitmap.Height;
            uint lastColor;

            // Counts how many uniform edge lines have each color, so the most common color becomes
            // the reported background.
            Dictionary<uint, int> mapColors = new Dictionary<uint, int>();

            var basePtr = (uint*)bitmap.GetPixels().ToPointer();

            // Each scan stops at the first line with mixed colors. top and left end on the index
            // of the last uniform line; bottom and right end on the innermost uniform line from
            // their side and get +1 below to become exclusive edges. For 10 rows where rows 0 to 2
            // and 8 to 9 are uniform, top is 2 and bottom is 8 + 1 = 9. If the whole bitmap is one
            // color, the top scan reaches h - 1 and the bottom scan reaches 0, so top ends up
            // greater than bottom.
            for (var row = 0; row < h; row++) {
                if (!RowSameColor(basePtr, w, h, row, out lastColor)) break;
                IncValue(mapColors, lastColor);

                top = row;
            }



            for (var row = h - 1; row >= 0; row--) {
                if (!RowSameColor(basePtr, w, h, row, out lastColor)) break;
                IncValue(mapColors, lastColor);
                bottom = row;
            }

            for (var col = 0; col < w; col++) {
                if (!ColumnSameColor(basePtr, w, h, col, out lastColor)) break;
                IncValue(mapColors, lastColor);
                left = col;
            }

            for (var col = w - 1; col >= 0; col--) {
                if (!ColumnSameColor(basePtr, w, h, col, out lastColor)) break;
                IncValue(mapColors, lastColor);
                right = col;
            }

            if (mapColors.Count > 0) {
                // The most frequent color wins. On a tie, OrderByDescending keeps insertion order,
                // so the color met first in the scans is taken. The low byte is the first byte in
                // memory: red for Rgba8888 and blue for Bgra8888, so for Bgra8888 the variables
                // named red and blue swap roles in the SKColor constructor.
                var test = mapColors.OrderByDescending(x => x.Value).FirstOrDefault().Key;
                var red = (byte)test;
                var green = (byte)(test >> 8);
                var blue = (byte)(test >> 16);
                var alpha = (byte)(test >> 24);

                if (bitmap.ColorType == SKColorType.Rgba8888) {
                    colorBackGround = new SKColor(red, green, blue, alpha);
                }
                else {
                    colorBackGround = new SKColor(blue, green, red, alpha);
                }
            }

            right = Math.Min(right + 1, w);
            bottom = Math.Min(bottom + 1, h);

            return new SKRect(left, top, right, bottom);

        }
        /// <summary>
        /// A color seen for the first time is stored as 0 and each later sighting adds 1. Every
        /// count is therefore one below the true number, which leaves the ranking unchanged.
        /// </summary>
        private static void IncValue(Dictionary<uint, int> mapColors, uint lastColor) {
            var val = 0;
            if (mapColors.TryGetValue(lastColor, out val)) val++;
            mapColors[lastColor] = val;
        }

        /// <summary>
        /// Compares every pixel of the row with its first pixel and returns false at the first
        /// difference. On true, lastColor holds the row's packed color; a zero width returns true
        /// with lastColor 0.
        /// </summary>
        private static unsafe bool RowSameColor(uint* basePtr, int width, int height, int row, out uint lastColor) {
            lastColor = 0;
            for (var col = 0; col < width; col++) {
                var P = basePtr + (width * row) + col;
                if (col == 0) lastColor = *P;
                if (lastColor != *P) return false;

                lastColor = *P;
            }

            return true;
        }
        /// <summary>
        /// Runs the same test down a column, stepping one full row width per pixel.
        /// </summary>
        private static unsafe bool ColumnSameColor(uint* basePtr, int width, int height, int col, out uint lastColor) {
            lastColor = 0;
            for (var row = 0; row < height; row++) {
                var P = basePtr + (width * row) + col;
                if (row == 0) lastColor = *P;
                if (lastColor != *P) return false;

                lastColor = *P;
            }
            return true;
        }
    }
}
