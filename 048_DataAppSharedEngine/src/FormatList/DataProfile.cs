using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.TextTable.Shared;

namespace DataApp.Shared.Engine.FormatList
{
    /// <summary>
    /// How a delimited text file is read and written, and which file extensions use it.
    /// Extensions are separated by ';', for example ".csv;.txt". The delimiter characters are
    /// written as DelimeterSet.EncodeChar gives them, so a tab is "Tab".
    /// </summary>
    public class DataProfile
    {
        public string Name { get; set; } = string.Empty;

        public string Extensions { get; set; } = string.Empty;

        public string FieldSeparate { get; set; } = ",";

        public string FieldOpen { get; set; } = "\"";

        public string FieldClose { get; set; } = "\"";

        public string EscapeCharacter { get; set; } = string.Empty;

        public bool FirstRowHeader { get; set; } = true;

        /// <summary>
        /// Every written cell is surrounded by the open and close characters.
        /// </summary>
        public bool AlwaysSurround { get; set; }

        /// <summary>
        /// Copying to the clipboard in this profile includes the column names.
        /// </summary>
        public bool ClipboardIncludeHeader { get; set; }

        public DelimeterSet CreateDelimeters()
        {
            return new DelimeterSet
            {
                FieldSeparate = DelimeterSet.DecodeChar(FieldSeparate),
                FieldOpen = DelimeterSet.DecodeChar(FieldOpen),
                FieldClose = DelimeterSet.DecodeChar(FieldClose),
                EscapeCharacter = DelimeterSet.DecodeChar(EscapeCharacter)
            };
        }

        /// <summary>
        /// The name shown for the profile's files in a file dialog.
        /// </summary>
        public string DisplayNameFile => Name + " Files";

        /// <summary>
        /// The name shown for copying in the profile's format.
        /// </summary>
        public string DisplayNameClipboard => "Copy as " + Name;

        /// <summary>
        /// The extensions, without their dots.
        /// </summary>
        public IEnumerable<string> GetExtensions()
        {
            return (Extensions ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(extension => extension.Trim().TrimStart('*').TrimStart('.'))
                .Where(extension => extension.Length > 0);
        }

        public override string ToString() => Name;
    }
}
