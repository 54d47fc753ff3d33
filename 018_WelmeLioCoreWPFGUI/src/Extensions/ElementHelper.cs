/*
 * Renders a framework element into a bitmap and hands it either to the clipboard or to an image
 * file whose format follows the file extension. GetElementBitmap does the layout and the drawing,
 * and GetEncoder maps a path or a bare extension to a WPF encoder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Clipboard = System.Windows.Clipboard;

namespace WelmeLio.Core.WPFGUI.Extensions
{
	public static class ElementHelper
	{
		public static void CopyElementImageToClipboard(this FrameworkElement element)
		{
			Clipboard.SetImage(GetElementBitmap(element));
		}

		public static void SaveElementAsImage(this FrameworkElement element, string filePath)
		{
			// Render the image
			RenderTargetBitmap bitmap = GetElementBitmap(element);

			// Encode based on the file extension
			BitmapEncoder encoder = GetEncoder(filePath);
			// The encoder holds a single frame. File.Create then creates or overwrites the target,
			// and the using declaration closes it once Save returns.
			encoder.Frames.Add(BitmapFrame.Create(bitmap));

			using FileStream fileStream = File.Create(filePath);
			encoder.Save(fileStream);
		}


		public static RenderTargetBitmap GetElementBitmap(this FrameworkElement element, double dpi = 96.0)
		{
			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}

			// Ensure the element is measured & arranged
			if (double.IsNaN(element.ActualWidth) || element.ActualWidth == 0 ||
				double.IsNaN(element.ActualHeight) || element.ActualHeight == 0)
			{
				// An element that was never laid out, for example one created in code and not
				// placed in a window, has zero actual size, so it is first measured with unlimited
				// space and arranged at its desired size.
				element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				element.Arrange(new Rect(element.DesiredSize));
			}

			element.UpdateLayout(); // Ensure latest layout is applied

			// Calculate integer pixel size
			int width = (int)Math.Ceiling(element.ActualWidth);
			// Sizes are rounded up, so 100.4 by 50.2 becomes a 101 by 51 bitmap and partial edge
			// pixels are kept.
			int height = (int)Math.Ceiling(element.ActualHeight);

			if (width <= 0 || height <= 0)
			{
				throw new InvalidOperationException("Element has no valid size.");
			}

			// Create bitmap
			var bitmap = new RenderTargetBitmap(
				width,
				height,
				dpi, dpi,
				System.Windows.Media.PixelFormats.Pbgra32);

			// Render the element
			var drawingVisual = new System.Windows.Media.DrawingVisual();
			using (System.Windows.Media.DrawingContext ctx = drawingVisual.RenderOpen())
			{
				// Drawing through a VisualBrush anchored top-left paints the element from the
				// bitmap's origin, wherever it sits in its parent.
				var vb = new System.Windows.Media.VisualBrush(element)
				{
					// Stretch.None ensures we draw 1:1
					Stretch = System.Windows.Media.Stretch.None,
					AlignmentX = System.Windows.Media.AlignmentX.Left,
					AlignmentY = System.Windows.Media.AlignmentY.Top
				};
				ctx.DrawRectangle(vb, null, new Rect(0, 0, width, height));
			}
			// The Pbgra32 format keeps transparency, so areas without a background stay
			// transparent in the result.
			bitmap.Render(drawingVisual);

			return bitmap;
		}

		public static BitmapEncoder GetEncoder(string filePathOrExtension)
		{
			if (string.IsNullOrWhiteSpace(filePathOrExtension))
			{
				throw new ArgumentException("Invalid file path or extension.", nameof(filePathOrExtension));
			}

			// If it's a full path, extract the extension
			string extension = System.IO.Path.GetExtension(filePathOrExtension);
			// Path.GetExtension returns an empty string for input without a dot, so "png" is taken
			// as a bare extension; "Report.JPG" becomes ".jpg" after normalizing and selects JPEG.
			if (string.IsNullOrEmpty(extension))
			{
				// Assume user passed raw extension if no path
				extension = filePathOrExtension;
			}

			// Normalize extension
			extension = extension.Trim().ToLowerInvariant();
			if (!extension.StartsWith("."))
			{
				extension = "." + extension;
			}

			// Return encoder based on extension
			switch (extension)
			{
			// Unknown extensions such as ".webp" fall through to the default and receive PNG data,
			// while the file keeps its own extension.
			case ".png":
				return new PngBitmapEncoder();

			case ".jpg":
			case ".jpeg":
				// JPEG output is fixed at quality 90 on a scale of 100.
				return new JpegBitmapEncoder { QualityLevel = 90 };

			case ".bmp":
				return new BmpBitmapEncoder();

			case ".gif":
				return new GifBitmapEncoder();

			case ".tif":
			case ".tiff":
				return new TiffBitmapEncoder();

			case ".wdp":
				return new WmpBitmapEncoder();

			default:
				// Default to PNG for unknown extensions
				return new PngBitmapEncoder();
			}
		}
	}
}
