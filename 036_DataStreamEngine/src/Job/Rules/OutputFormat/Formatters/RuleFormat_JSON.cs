/*
 * Writes a table as a JSON array with one object per row. Column names are escaped once before any
 * row is written, then each row becomes an object holding every column as text. Ends with a flush
 * of the writer, which is left open.
 */
using System.IO;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Helper;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// A JSON array with an object for each row, its members named after the columns.
    /// </summary>
    public class RuleFormat_JSON : RuleFormat_Text
    {
        public override string Extension => ".json";

        public override void WriteTable(RecordTable table, TextWriter textWriter)
        {
            OutputOptions options = new OutputOptions { UseExtensions = false };
            TypeMeta typeText = new TypeMeta(typeof(string));
            string[] names = new string[table.Columns.Count];
            for (int intColumn = 0; intColumn < names.Length; intColumn++)
            {
                StringWriter nameWriter = new StringWriter();
                FormatterHelper.WriteString(nameWriter, table.Columns[intColumn].Name, options);
                string strName = nameWriter.ToString();
                // WriteString writes a quoted, escaped string; dropping the first and last
                // character removes the quotes and keeps the escaped text.
                names[intColumn] = strName.Substring(1, strName.Length - 2);
            }

            WriterFormated<object> writer = new WriterFormated<object>(textWriter, options);
            writer.EnterCollection();
            foreach (RecordRow row in table.Rows)
            {
                writer.EnterObject();
                for (int intColumn = 0; intColumn < names.Length; intColumn++)
                {
                    writer.WriteName(names[intColumn]);
                    // A null cell is written as an empty string, so every object has every member.
                    writer.WriteValue(typeText, row[table.Columns[intColumn]] ?? string.Empty);
                }
                writer.ExitObject();
            }
            writer.ExitCollection();
            textWriter.Flush();
        }
    }
}
