/*
 * Renders the whole view as text: the cells of a row are joined with "|" and the rows are
 * separated by AppendLine's newline. Values are appended unchanged, so a 2 x 2 view holding a, b /
 * c, d gives a|b, a newline, then c|d.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
    using WelmeLio.Core.TextTable.Storage.Shared.Helper;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
    using WelmeLio.Core.Text.Extensions;
    using WelmeLio.Core.Text.Formatting;

    using System.Data;
    using System.Linq;
    using System.Text;

    public static partial class ViewExtensions
    {
        public static string CompileToString(this View rsTarget)
        {
            var returnBuffer = new StringBuilder();
            string strDelimiter;

            strDelimiter = "|";

            for (var intRow = 0; intRow < rsTarget.Rows.Count; intRow++)
            {
                string strVal;

                if (intRow > 0)
                {
                    // The newline goes before every row except the first, so the text has no
                    // trailing newline and an empty view gives an empty string.
                    returnBuffer.AppendLine();
                }
                for (var intColumn = 0; intColumn < rsTarget.Columns.Count; intColumn++)
                {
                    strVal = rsTarget.GetValue(intRow, intColumn);
                    if (intColumn > 0)
                    {
                        returnBuffer.Append(strDelimiter);
                    }
                    returnBuffer.Append(strVal);
                }
            }

            return returnBuffer.ToString();
        }
    }
}
