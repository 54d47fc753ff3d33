/*
 * Renders tables and trees as HTML strings for inspection. Names and values are HTML-encoded, and
 * empty values are shown as "-". The tree renderer recurses through branches and arrays with a
 * depth counter.
 */
using System.Net;
using System.Text;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.DataTree;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Helper
{
  public static class VisualizationHelper
  {
    public static string ToHTMLTable(this RecordTable stageTable)
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("<TABLE>");
      sb.AppendLine("<TR>");
      // The header row lists columns in collection order, and the data cells below follow the same
      // order.
      foreach (IDataColumn dataColumn in stageTable.Columns)
      {
        sb.Append("<TH>");
        sb.Append(WebUtility.HtmlEncode(((IColumnEx)dataColumn).Name));
        sb.AppendLine("</TH>");
      }
      sb.AppendLine("</TR>");

      string strValue;
      foreach (ITextRow row in stageTable.Rows)
      {
        sb.AppendLine("<TR>");
        foreach (IDataColumn dataColumn in stageTable.Columns)
        {
          strValue = row[dataColumn];
          sb.Append("<TD>");
          if (string.IsNullOrEmpty(strValue))
          {
            sb.Append("-");
          }
          else {
            sb.Append(WebUtility.HtmlEncode(strValue));
          }

          sb.AppendLine("</TD>");
        }
        sb.AppendLine("</TR>");
      }

      sb.AppendLine("</TABLE>");

      return sb.ToString();
    }

    public static string ToHTMLTree(this DataRoot sourceRoot)
    {
      StringBuilder sb = new StringBuilder();
      // Depth 0 marks the root, which gets no list item or name label of its own.
      AppendBranch(sourceRoot, 0, sb);
      return sb.ToString();
    }

    private static void AppendBranch(DataLeaf dataLeaf, int depth, StringBuilder output)
    {
      if (depth > 0)
      {
        output.Append("<LI>");

        output.Append("<STRONG>");
        output.Append(WebUtility.HtmlEncode(dataLeaf.Name));
        output.Append("</STRONG>");
        output.Append(": ");
      }

      // The leaf, branch and array checks are independent, so a node that satisfied several of
      // them would render each part in turn.
      if (dataLeaf.IsLeaf())
      {
        string strValue = dataLeaf.Value.ToString();
        if (string.IsNullOrEmpty(strValue))
        {
          output.Append("-");
        }
        else {
          output.Append(WebUtility.HtmlEncode(strValue));
        }
      }

      if (dataLeaf.IsBranch())
      {
        output.Append("<UL>");

        foreach (DataLeaf d in dataLeaf.Children)
        {
          AppendBranch(d, depth + 1, output);
        }

        output.AppendLine("</UL>");
      }

      if (dataLeaf.IsArray())
      {
        // Array items become an ordered list; each item is a list item that holds an unordered
        // list of its fields, rendered one level deeper.
        output.Append("<OL>");

        foreach (DataLeafCollection dlc in dataLeaf.Items)
        {
          output.AppendLine("<LI>");
          output.AppendLine("<UL>");

          foreach (DataLeaf d in dlc)
          {
            AppendBranch(d, depth + 1, output);
          }

          output.AppendLine("</UL>");
          output.AppendLine("</LI>");
        }

        output.AppendLine("</OL>");
      }

      if (depth > 0)
      {
        output.AppendLine("</LI>");
      }
    }
  }
}
