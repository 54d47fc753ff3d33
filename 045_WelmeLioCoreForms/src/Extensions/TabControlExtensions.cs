using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	/// <summary>
	/// Extenstion methods for <see cref="TabControl"/> control.
	/// </summary>
	public static class TabControlExtensions
	{
		/// <summary>
		/// Hide tabs on a <see cref="TabControl"/> instance.
		/// </summary>
		/// <param name="tree">Tab control to hide the tabs on.</param>
		public static void HideTabs(this TabControl tree)
		{
			// All three settings work together. Only in Fixed size mode is the ItemSize width
			// used, so the headers shrink to zero width and one pixel high. Pages can still be
			// switched in code.
			tree.Appearance = TabAppearance.FlatButtons;
			tree.ItemSize = new Size(0, 1);
			tree.SizeMode = TabSizeMode.Fixed;
		}
	}
}
