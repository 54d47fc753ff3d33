using System;
using System.Text;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.TextTable.Shared;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataApp.Shared.Engine.ExchangeEdit.Configuration
{
    /// <summary>
    /// How a delimited text source is read and written: delimiters, header, encoding, line breaks
    /// and compression.
    /// </summary>
    public class ConfigurationCSV : IConfiguration, ICloneable
    {
        public ConfigurationCSV()
        {
            Delimeters = DelimeterSet.CreateCSV();
            DelimetersProfile = new DelimeterSet(Delimeters);
            HasHeader = true;
            Encoding = EncodingSupported.UTF8;
            EncodingSpecific = System.Text.Encoding.UTF8.EncodingName;
            AutoDetectFallbackEncoding = EncodingSupported.UTF8;
            AutoDetectFallbackEncodingSpecific = System.Text.Encoding.UTF8.EncodingName;
            CellSeperator = EnvironmentFormat;
            LineSeperator = EnvironmentFormat;
        }

        public DelimeterSet Delimeters { get; set; }

        /// <summary>
        /// The delimiters of the data profile the configuration was made from.
        /// </summary>
        public DelimeterSet DelimetersProfile { get; set; }

        public bool HasHeader { get; set; }

        public bool AlwaysSurround { get; set; }

        public bool Compressed { get; set; }

        public bool ReadOnly { get; set; }

        public EncodingSupported Encoding { get; set; }

        public string EncodingSpecific { get; set; }

        public EncodingSupported AutoDetectFallbackEncoding { get; set; }

        public string AutoDetectFallbackEncodingSpecific { get; set; }

        /// <summary>
        /// The line break written inside a cell.
        /// </summary>
        public Format CellSeperator { get; set; }

        /// <summary>
        /// The line break written between rows.
        /// </summary>
        public Format LineSeperator { get; set; }

        public bool AppendExtraLine { get; set; }

        public object Clone()
        {
            ConfigurationCSV copy = (ConfigurationCSV)MemberwiseClone();
            copy.Delimeters = new DelimeterSet(Delimeters);
            copy.DelimetersProfile = DelimetersProfile == null ? null : new DelimeterSet(DelimetersProfile);
            return copy;
        }
    }
}
