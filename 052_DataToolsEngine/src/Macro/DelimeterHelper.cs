using System;
using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition.Shared;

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

        public static ISourceDescriptor CreateSourceDescriptor(TextFileDelimeters delimeters, string directoryPath, string fileName, Func<string, DataProfile> resolveProfile)
        {
            return new SourceDescriptorFile(Path.Combine(directoryPath, fileName), ResolveProfile(delimeters, fileName, resolveProfile));
        }

        public static TargetDescriptorFile CreateTargetDescriptor(TextFileDelimeters delimeters, string filePath, Func<string, DataProfile> resolveProfile)
        {
            return new TargetDescriptorFile(filePath, ResolveProfile(delimeters, filePath, resolveProfile));
        }
    }
}
