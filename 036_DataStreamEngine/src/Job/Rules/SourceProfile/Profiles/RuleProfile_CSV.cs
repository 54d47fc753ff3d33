using System.IO;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads delimited text: in the data profile of the source's extension, else comma separated.
    /// </summary>
    public class RuleProfile_CSV : RuleProfile_Text
    {
        public override RecordTable ReadTable(TextReader textReader, DataProfile dataProfile)
        {
            return DataProfileHelper.ReadTable(dataProfile ?? new DataProfile { Name = "CSV" }, textReader);
        }
    }
}
