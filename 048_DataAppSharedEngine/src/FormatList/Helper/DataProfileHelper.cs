using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Implementation.TableRecord.Extensions;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TabularFormat;

namespace DataApp.Shared.Engine.FormatList.Helper
{
    /// <summary>
    /// Finds the profile of a file and reads or writes a table in that profile's format.
    /// </summary>
    public static class DataProfileHelper
    {
        /// <summary>
        /// The extension is matched without case, with or without its dot ("csv" finds ".csv").
        /// The first profile listing it wins; null when none does.
        /// </summary>
        public static DataProfile FindFromExtension(this IEnumerable<DataProfile> profiles, string extension)
        {
            if (profiles == null || string.IsNullOrEmpty(extension))
                return null;

            string strFind = extension.StartsWith(".") ? extension : "." + extension;
            return profiles.FirstOrDefault(profile => (profile.Extensions ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(ext => string.Equals(ext.Trim(), strFind, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The list separator of the current culture, such as "," or ";".
        /// </summary>
        public static string LocalListSeparator => System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        /// <summary>
        /// Every extension of the profiles, without dots, each once.
        /// </summary>
        public static IEnumerable<string> GetAllExtensions(IEnumerable<DataProfile> profiles)
        {
            return (profiles ?? Enumerable.Empty<DataProfile>()).SelectMany(profile => profile.GetExtensions())
                .Distinct(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The profiles that name at least one extension; with includeEmpty the others too.
        /// </summary>
        public static IEnumerable<DataProfile> GetAllExtensionProfiles(IEnumerable<DataProfile> profiles, bool includeEmpty)
        {
            return (profiles ?? Enumerable.Empty<DataProfile>()).Where(profile => includeEmpty || profile.GetExtensions().Any());
        }

        public static DataProfileCollection CreateDefaults()
        {
            return new DataProfileCollection(new[]
            {
                new DataProfile { Name = "CSV", Extensions = ".csv", FieldSeparate = "," },
                new DataProfile { Name = "Tab Separated", Extensions = ".tsv;.tab", FieldSeparate = "Tab" },
                new DataProfile { Name = "Pipe Separated", Extensions = ".psv", FieldSeparate = "|" }
            });
        }

        /// <summary>
        /// The largest cell is given in characters.
        /// </summary>
        public static RecordTable ReadTable(DataProfile profile, TextReader textReader, int maxCellSize = 131072)
        {
            using (TextDataReader dataReader = new TextDataReader(textReader, CellParserFactory.FromTokenSet(profile.CreateDelimeters(), maxCellSize), profile.FirstRowHeader))
            {
                return dataReader.FromReader();
            }
        }

        /// <summary>
        /// The writer is closed with the output.
        /// </summary>
        public static void WriteTable(DataProfile profile, RecordTable table, TextWriter textWriter)
        {
            using (TextDataWriter dataWriter = new TextDataWriter(textWriter, profile.CreateDelimeters()))
            {
                dataWriter.IncludeHeaders = profile.FirstRowHeader;
                table.ToWriter(dataWriter);
            }
        }
    }
}
