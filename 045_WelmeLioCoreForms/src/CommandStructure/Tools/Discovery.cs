/*
 * Writes the names of the Buttons, LinkLabels and tool strip items found anywhere under a control,
 * one per line, descending through child controls and drop-down menus.
 */
using System.Text;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Tools
{
    public static class Discovery
    {
        #region Method [1]

        public static void OutputAllCommandSources(this Control cnrlTarget, StringBuilder sbTarget)
        {
            foreach (Control cntrIndex in cnrlTarget.Controls)
            {
                if (cntrIndex is ToolStrip strip)
                    OutputToolstrip(strip.Items, sbTarget);
                else if ((cntrIndex is Button) || (cntrIndex is LinkLabel))
                    sbTarget.AppendLine(cntrIndex.Name);

                // Recursion runs for every child, tool strips included, so controls nested inside
                // them are also listed.
                cntrIndex.OutputAllCommandSources(sbTarget);
            }
        }

        #endregion

        public static void OutputToolstrip(ToolStripItemCollection toolStripItemCollection, StringBuilder sbTarget)
        {
            foreach (ToolStripItem toolStripItem in toolStripItemCollection)
            {
                if (toolStripItem is ToolStripSeparator) continue;

                var drop = toolStripItem as ToolStripDropDownItem;
                if (drop != null)
                {
                    // An item with a drop-down is replaced by its children: a menu with sub-items
                    // lists only the sub-items, while a menu with none is listed itself.
                    if (drop.DropDownItems.Count > 0)
                        OutputToolstrip(drop.DropDownItems, sbTarget);
                    else
                        sbTarget.AppendLine(toolStripItem.Name);
                }
                else
                    sbTarget.AppendLine(toolStripItem.Name);
            }
        }
    }
}
