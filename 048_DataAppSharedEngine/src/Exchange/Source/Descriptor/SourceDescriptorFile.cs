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
    /// A file read through its data profile.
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

        public DataProfile Profile { get; }

        public TextReader OpenText()
        {
            return new StreamReader(FilePath, Encoding.UTF8, true);
        }

        public RecordTable ReadTable()
        {
            return DataProfileHelper.ReadTable(Profile, new StreamReader(FilePath, Encoding.UTF8, true));
        }
    }
}
