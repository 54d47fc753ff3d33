/*
 * Loads the bitmaps embedded in this assembly under the Properties.Images resource path, one
 * property per image name.
 */
using System.Drawing;
using System.IO;

namespace WelmeLio.Core.Text.Gui.Properties
{
	/// <summary>
	/// The part's images, embedded as src/Properties/Images/NAME.png (plain glyphs). Each call
	/// returns a new Bitmap.
	/// </summary>
	internal static class Resources
	{
		private static Bitmap Load(string strName)
		{
			// The resource name is the namespace path plus the image name and .png. It must match
			// the embedded resource exactly.
			using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("WelmeLio.Core.Text.Gui.Properties.Images." + strName + ".png"))
			using (Image image = Image.FromStream(stream))
			{
				// Copying into a new Bitmap detaches the result from the stream and image, which
				// are both disposed on return.
				return new Bitmap(image);
			}
		}

		internal static Bitmap CopyHS => Load("CopyHS");
		internal static Bitmap DataContainer_MoveNextHS => Load("DataContainer_MoveNextHS");
		internal static Bitmap DataContainer_MovePreviousHS => Load("DataContainer_MovePreviousHS");
		internal static Bitmap DeleteHS => Load("DeleteHS");
		internal static Bitmap MoveDownHS => Load("MoveDownHS");
		internal static Bitmap MoveUpHS => Load("MoveUpHS");
		internal static Bitmap NewDocumentHS => Load("NewDocumentHS");
		internal static Bitmap Revert => Load("Revert");
	}
}
