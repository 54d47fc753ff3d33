/*
 * Rebuilds a text document's contents line by line and joins the lines with a separator chosen by
 * the caller, so mixed line endings come out uniform. A null document gives an empty string.
 */
using System.IO;
using System.Text;
using ICSharpCode.AvalonEdit.Document;

namespace WelmeLio.Core.WPFGUI.TextEditor.Extensions
{
    public static class AvalonEditExtensions
    {
        public static string GetTextClean(this TextDocument textDocument, string newLine)
        {
            if (textDocument == null) return string.Empty;
            var tbuilder = new StringBuilder();
            using (TextReader tr = textDocument.CreateReader())
            {
                int i = 0;
                while (tr.Peek() != -1)
                {
                    // The separator goes only between lines, so a trailing line break is dropped;
                    // for example "a\r\nb\n" with "\n" yields "a\nb".
                    if(i > 0) tbuilder.Append(newLine);
                    tbuilder.Append(tr.ReadLine());
                    i++;
                }
            }
            return tbuilder.ToString();
        }
    }
}
