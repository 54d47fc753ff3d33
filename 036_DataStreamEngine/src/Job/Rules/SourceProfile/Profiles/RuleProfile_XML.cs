using System.IO;
using System.Linq;
using System.Xml.Linq;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads the records of an XML file: each element under the root is a record, and its child
    /// elements are its fields, a column for each element name (in the order first met).
    /// </summary>
    public class RuleProfile_XML : RuleProfile_Text
    {
        public override RecordTable ReadTable(TextReader textReader, DataProfile dataProfile)
        {
            XDocument document = XDocument.Load(textReader);
            return RecordHelper.ToTable(document.Root.Elements()
                .Select(record => record.Elements().GroupBy(field => field.Name.LocalName).ToDictionary(field => field.Key, field => field.First().Value)));
        }
    }
}
