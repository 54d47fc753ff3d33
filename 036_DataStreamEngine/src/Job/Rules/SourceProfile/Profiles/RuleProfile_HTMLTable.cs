/*
 * Parses the whole text into an HTML document tree, takes the first table element met in a
 * depth-first walk, and turns it into a record table of text cells. Every tr under that table
 * becomes a row, and every th or td under a row becomes a cell. This includes the rows and cells
 * of any table nested inside it. The first row names the columns and each later row fills them in
 * order. Descendants is the lazy pre-order walk used by the table search, the row search and the
 * cell search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads the first table of an HTML page: its first row holds the column names, each later
    /// row a record; a cell is the text it holds.
    /// </summary>
    public class RuleProfile_HTMLTable : RuleProfile_Text
    {
        public override RecordTable ReadTable(TextReader textReader, DataProfile dataProfile)
        {
            HTMLDocument document = new HTMLDocument();
            new HTMLParser().ProcessSource(textReader.ReadToEnd(), new HTMLDocumentBuilder(document));

            RecordTable table = new RecordTable();
            // Pre-order walk, so the table whose opening tag comes first in the document wins; a
            // page with no table gives a table with no columns and no rows.
            IHTMLNode tableNode = Descendants(document).FirstOrDefault(node => IsTag(node, "table"));
            if (tableNode == null)
                return table;

            List<List<string>> rows = Descendants(tableNode).Where(node => IsTag(node, "tr"))
                .Select(row => Descendants(row).Where(node => IsTag(node, "th") || IsTag(node, "td")).Select(CellText).ToList())
                .ToList();
            // A table element with no tr rows also comes back empty.
            if (rows.Count == 0)
                return table;

            foreach (string name in rows[0])
                table.Columns.Add(name);
            foreach (List<string> cells in rows.Skip(1))
            {
                RecordRow row = table.CreateRow();
                table.Rows.Add(row);
                // Rows are fitted to the header: with 3 column names, a 2-cell row gets an empty
                // third cell and a 4-cell row loses its fourth.
                for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                    row[table.Columns[intColumn]] = intColumn < cells.Count ? cells[intColumn] : string.Empty;
            }
            return table;
        }

        /// <summary>
        /// Only branch nodes count as tags, and the name compare ignores case, so TABLE and table
        /// both match; a node with no element never matches.
        /// </summary>
        private static bool IsTag(IHTMLNode node, string tagName) => node.IsBranch && string.Equals(node.Element?.Name, tagName, StringComparison.OrdinalIgnoreCase);

        private static string CellText(IHTMLNode cell)
        {
            // Joins the content of every text element under the cell, nested tags included, then
            // decodes HTML entities and trims the ends.
            return WebUtility.HtmlDecode(string.Concat(Descendants(cell).Where(node => node.Element is HTMLElementText).Select(node => node.Element.Content))).Trim();
        }

        private static IEnumerable<IHTMLNode> Descendants(IHTMLNode node)
        {
            // A node without a child list ends the walk at that node.
            if (node.Children == null)
                yield break;
            foreach (IHTMLNode child in node.Children)
            {
                yield return child;
                foreach (IHTMLNode descendant in Descendants(child))
                    yield return descendant;
            }
        }
    }
}
