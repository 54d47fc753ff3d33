/*
 * Describes one output file written through a data profile and hands out writers for it.
 * CreateTarget returns a TargetTableBuffer that collects the rows. On a successful close it calls
 * WriteTable to write them to Location. In preview mode it renders the same profile text into a
 * string instead. Both paths go through DataProfileHelper.WriteTable with this profile.
 */
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Target.Instance;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Exchange.Target.TableConsumer;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Target.Descriptor
{
    /// <summary>
    /// A file written through a data profile; its folder is created when missing. Its text can
    /// be previewed.
    /// </summary>
    public class TargetDescriptorFile : ITargetDescriptor
    {
        public TargetDescriptorFile(string filePath, DataProfile profile)
        {
            Location = filePath;
            Profile = profile;
        }

        public string Name => Path.GetFileName(Location);

        public string Location { get; }

        public string LocationName => Path.GetDirectoryName(Location);

        public DataProfile Profile { get; }

        /// <summary>
        /// The interface view wraps the profile in a new TargetInstanceProfile on each read. Its
        /// ProfileID is the profile's name, or null when there is no profile.
        /// </summary>
        ITargetInstanceDescriptor ITargetDescriptor.Profile => new TargetInstanceProfile(Profile);

        public bool SupportPreview => true;

        public ITargetNamer Shaper => null;

        public ITarget CreateTarget(string groupName, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            return new TargetTableBuffer(WriteTable, (table, textWriter) => DataProfileHelper.WriteTable(Profile, table, textWriter), groupName, valueBag, logTarget);
        }

        public void WriteTable(RecordTable table)
        {
            Directory.CreateDirectory(LocationName);
            // Passing false for append replaces any existing file. The text is UTF-8 without a
            // byte order mark.
            DataProfileHelper.WriteTable(Profile, table, new StreamWriter(Location, false, new UTF8Encoding(false)));
        }
    }
}
