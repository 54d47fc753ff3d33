using System.IO;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Rules.Model;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared
{
    /// <summary>
    /// A profile that reads text files; TextFile holds the encoding settings.
    /// </summary>
    public abstract class RuleProfile_Text : RuleProfile_Base
    {
        private TextFileSource _textFile;

        protected RuleProfile_Text()
        {
            TextFile = new TextFileSource();
        }

        public TextFileSource TextFile
        {
            get => _textFile;
            set
            {
                _textFile = value;
                if (value != null)
                    new Helper.JobRuleCollection<TextFileSource>(this).Add(value);
            }
        }

        /// <summary>
        /// Reads the text of a source as a table of text cells; dataProfile is the data profile of
        /// the source's extension (or null).
        /// </summary>
        public abstract RecordTable ReadTable(TextReader textReader, DataProfile dataProfile);

        public override object Clone()
        {
            RuleProfile_Text clone = (RuleProfile_Text)base.Clone();
            clone.TextFile = (TextFileSource)TextFile.Clone();
            return clone;
        }
    }
}
