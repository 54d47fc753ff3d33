using System;
using WelmeLio.Core.TextTable.Shared;

namespace DataApp.Shared.Engine.FormatList
{
    /// <summary>
    /// How a delimited text file is read and written, and which file extensions use it.
    /// Extensions are separated by ';', for example ".csv;.txt".
    /// </summary>
    public class DataProfile
    {
        public string Name { get; set; } = string.Empty;

        public string Extensions { get; set; } = string.Empty;

        public string Separator { get; set; } = ",";

        public string Quote { get; set; } = "\"";

        public bool HasHeader { get; set; } = true;

        public DelimeterSet CreateDelimeters()
        {
            return new DelimeterSet
            {
                FieldSeparate = DelimeterSet.StringToChar(Separator),
                FieldOpen = DelimeterSet.StringToChar(Quote),
                FieldClose = DelimeterSet.StringToChar(Quote)
            };
        }

        public override string ToString() => Name;
    }
}
