using System;
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.Helper;
using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;

namespace DataTools.Engine.Macro
{
    /// <summary>
    /// Turns operation delimiters into the data profile and file descriptors the shared engine
    /// reads and writes with.
    /// </summary>
    public static class DelimeterHelper
    {
        /// <summary>
        /// With profiles enabled the profile of the file's extension is used, when there is one;
        /// otherwise the delimiters given.
        /// </summary>
        public static DataProfile ResolveProfile(TextFileDelimeters delimeters, string fileName, Func<string, DataProfile> resolveProfile)
        {
            if (delimeters.ProfilesEnabled && resolveProfile != null)
            {
                DataProfile profile = resolveProfile(Path.GetExtension(fileName));
                if (profile != null)
                    return profile;
            }

            return new DataProfile
            {
                Name = Path.GetExtension(fileName),
                FieldSeparate = delimeters.FieldSeparate,
                FieldOpen = delimeters.FieldOpen,
                FieldClose = delimeters.FieldClose,
                FirstRowHeader = delimeters.FirstRowIsHeader,
            };
        }

        /// <summary>
        /// The file is read in the encoding given, after the lines to skip, with the largest cell
        /// given; with auto detection the separator is taken from the first lines read.
        /// </summary>
        public static ISourceDescriptor CreateSourceDescriptor(TextFileDelimeters delimeters, string directoryPath, string fileName, Func<string, DataProfile> resolveProfile)
        {
            var source = new SourceDescriptorFile(Path.Combine(directoryPath, fileName), ResolveProfile(delimeters, fileName, resolveProfile))
            {
                Encoding = CreateEncoding(delimeters),
                LinesToSkip = delimeters.LinesToSkip,
                MaxCellSize = delimeters.MaxCellSize,
            };
            if (delimeters.AutoDetectEnabled)
                source.Profile = DetectProfile(source, delimeters);
            return source;
        }

        public static TargetDescriptorFile CreateTargetDescriptor(TextFileDelimeters delimeters, string filePath, Func<string, DataProfile> resolveProfile)
        {
            return new TargetDescriptorFile(filePath, ResolveProfile(delimeters, filePath, resolveProfile));
        }

        /// <summary>
        /// Specific names the encoding (such as "windows-1252").
        /// </summary>
        private static Encoding CreateEncoding(TextFileDelimeters delimeters)
        {
            if (delimeters.Encoding == TextFileEncoding.EncodingSupported.Specific)
                return Encoding.GetEncoding(delimeters.EncodingSpecific);
            return TextFileEncoding.CreateEncoding(delimeters.Encoding, true);
        }

        /// <summary>
        /// The source's profile with the separator found in its first lines; its quotes and escape
        /// are kept only where the delimiters say so.
        /// </summary>
        private static DataProfile DetectProfile(SourceDescriptorFile source, TextFileDelimeters delimeters)
        {
            char[] sample = new char[8192];
            int read;
            using (TextReader reader = source.OpenText())
                read = reader.ReadBlock(sample, 0, sample.Length);

            DelimeterSet detected = source.Profile.CreateDelimeters();
            CellBlockExtensions.DetectDelimeters(detected, new string(sample, 0, read), new ExchangeOptionsCSV
            {
                AutoDetectEnabled = true,
                UseProfileOpenClose = delimeters.AutoDetectUseProfileOpenClose,
                UseProfileEscape = delimeters.AutoDetectUseProfileEscape,
            });
            return new DataProfile
            {
                Name = source.Profile.Name,
                FieldSeparate = DelimeterSet.EncodeChar(detected.FieldSeparate),
                FieldOpen = DelimeterSet.EncodeChar(detected.FieldOpen),
                FieldClose = DelimeterSet.EncodeChar(detected.FieldClose),
                EscapeCharacter = DelimeterSet.EncodeChar(detected.EscapeCharacter),
                FirstRowHeader = source.Profile.FirstRowHeader,
            };
        }
    }
}
