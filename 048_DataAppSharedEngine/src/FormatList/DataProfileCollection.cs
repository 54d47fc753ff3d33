using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace DataApp.Shared.Engine.FormatList
{
    /// <summary>
    /// The data profiles known to an application; every change raises CollectionChanged.
    /// </summary>
    public class DataProfileCollection : SyncableIndexed<DataProfile>
    {
        public DataProfileCollection()
        {
        }

        public DataProfileCollection(IEnumerable<DataProfile> enumProfiles) : base(enumProfiles)
        {
        }

        /// <summary>
        /// The profiles that can read a file: named, with extensions and a field separator.
        /// </summary>
        public IEnumerable<DataProfile> ValidSeparatorFormats()
        {
            return this.Where(profile => !string.IsNullOrEmpty(profile.Name) && !string.IsNullOrEmpty(profile.Extensions) && !string.IsNullOrEmpty(profile.FieldSeparate));
        }

        /// <summary>
        /// Replaces the profiles with copies of the given ones.
        /// </summary>
        public void SetFromCopy(IEnumerable<DataProfile> profiles)
        {
            Load(profiles.Select(profile => JSON.Decode<DataProfile>(JSON.Encode(profile))).ToList());
        }

        /// <summary>
        /// Reads profiles written by ToFile.
        /// </summary>
        public static DataProfileCollection FromFile(string fileName)
        {
            using (TextReader textReader = new StreamReader(fileName, Encoding.UTF8, true))
            {
                return new DataProfileCollection(JSON.DecodeFrom<List<DataProfile>>(textReader) ?? new List<DataProfile>());
            }
        }

        /// <summary>
        /// Writes the profiles as JSON, indented when formatted.
        /// </summary>
        public static void ToFile(DataProfileCollection profiles, string fileName, bool formatted)
        {
            using (TextWriter textWriter = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                var options = new OutputOptions { UseExtensions = false };
                if (formatted)
                    JSON.EncodeToFormated(profiles.ToList(), textWriter, options);
                else
                    JSON.EncodeTo(profiles.ToList(), textWriter, options);
            }
        }
    }
}
