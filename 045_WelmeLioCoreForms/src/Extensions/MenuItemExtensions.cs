/*
 * Writes a menu strip out as text and rebuilds a recent-files submenu. PrintSubMenuCollection
 * recurses depth first, writing one line per menu item: its ancestors' texts joined by
 * backslashes, its own text, then a tab and the shortcut when one is set.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.Forms.Collections;

namespace WelmeLio.Core.Forms.Extensions
{
	public static class MenuItemExtensions
	{
		#region public methods

		public static string PrintOutMenu(MenuStrip mainMenu)
		{
			StringBuilder sbReturn = new StringBuilder();

			foreach (ToolStripMenuItem tsmiMain in mainMenu.Items)
			{
				PrintSubMenuCollection(tsmiMain, string.Empty, sbReturn);
			}

			return sbReturn.ToString();
		}

		#endregion

		#region internal calls

		private static void PrintSubMenuCollection(ToolStripMenuItem toolStrip, string strPath, StringBuilder sbOut)
		{
			// Mnemonic ampersands are dropped, so "&File" prints as "File".
			string strText = toolStrip.Text.Replace("&", string.Empty);
			if (!string.IsNullOrEmpty(strPath))
			{
				sbOut.Append(strPath);
				sbOut.Append("\\");
			}

			sbOut.Append(strText);

			if (toolStrip.ShortcutKeys != 0)
			{
				sbOut.Append("\t");

				if (!string.IsNullOrEmpty(toolStrip.ShortcutKeyDisplayString))
				{
					sbOut.Append(toolStrip.ShortcutKeyDisplayString);
				}
				else
				{
					// Without a display string, the Keys converter gives the shortcut's text form.
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(Keys));
					sbOut.Append(converter.ConvertToString(toolStrip.ShortcutKeys));
				}
			}

			sbOut.AppendLine();

			if (toolStrip.DropDownItems.Count > 0)
			{
				string strNewPath;
				if (!string.IsNullOrEmpty(strPath))
				{
					strNewPath = strPath + "\\" + strText;
				}
				else
				{
 					strNewPath = strText;
				}

				foreach (ToolStripItem tsi in toolStrip.DropDownItems)
				{
					// Separators and other non-menu items are skipped.
					ToolStripMenuItem tsmi = tsi as ToolStripMenuItem;
					if (tsmi != null)
						PrintSubMenuCollection(tsmi, strNewPath, sbOut);
				}
			}
		}

		public static void UpdateMRUFiles(this ToolStripMenuItem tsmiUpdate, MRUFileList mflSource, EventHandler ehClick)
		{
			int intIndex;
			ToolStripMenuItem tsmiSub;

			// Handlers are detached before clearing, so discarded entries hold no reference to
			// them.
			foreach (ToolStripMenuItem tsmiOld in tsmiUpdate.DropDownItems)
			{
				tsmiOld.Click -= ehClick;
			}

			// Remove all existing menu entries.
			tsmiUpdate.DropDownItems.Clear();

			// Add new menu entries
			for (intIndex = 0; intIndex < mflSource.Count; intIndex++)
			{
				// Text is path-ellipsized to 300 pixels in the parent's font, while Tag keeps the
				// full path for the click handler.
				tsmiSub = new ToolStripMenuItem(TextMeasurement.MakeEllipsisString(mflSource[intIndex], 300, tsmiUpdate.Font));
				tsmiSub.Tag = mflSource[intIndex];
				tsmiSub.Click += ehClick;
				tsmiUpdate.DropDownItems.Add(tsmiSub);
			}
		}

		#endregion
	}
}
