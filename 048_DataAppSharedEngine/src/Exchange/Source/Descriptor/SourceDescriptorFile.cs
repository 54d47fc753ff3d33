using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Descriptor
{
    /// <summary>
    /// A file read through its data profile, in its encoding (a byte order mark wins), after the
    /// lines to skip.
    /// </summary>
    public class SourceDescriptorFile : ISourceDescriptorText
    {
        public SourceDescriptorFile(string filePath, DataProfile profile)
        {
            FilePath = filePath;
            Profile = profile;
        }

        public string FilePath { get; }

        public string Name => Path.GetFileName(FilePath);

        public string Location => Path.GetDirectoryName(FilePath);

        public ISourceInstanceDescriptor Instance => new SourceInstanceProfile(Profile);

        public DataProfile Profile { get; set; }

        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public int LinesToSkip { get; set; }

        /// <summary>
        /// Largest cell, in kilobytes; a longer cell stops the reading.
        /// </summary>
        public int MaxCellSize { get; set; } = 128;

        public TextReader OpenText()
        {
            StreamReader reader = new StreamReader(FilePath, Encoding, true);
            for (int intLine = 0; intLine < LinesToSkip && reader.ReadLine() != null; intLine++)
            {
            }
            return reader;
        }

        public RecordTable ReadTable()
        {
            return DataProfileHelper.ReadTable(Profile, OpenText(), MaxCellSize * 1024);
        }
    }
}
