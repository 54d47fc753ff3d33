namespace WelmeLio.Core.Text.SerialObject.Shared.Output
{
    /// <summary>
    /// Plain mutable fields. UseFastGuid, UseUTCDateTime, UseExtensions and UseEscapedUnicode
    /// default to true; the rest default to false or zero.
    /// </summary>
    public sealed class OutputOptions
    {
        public int Indent;
        public bool FormatOutput;
        public bool ShowReadOnlyProperties;
        public bool UseFastGuid = true;
        public bool UseUTCDateTime = true;
        public bool UseExtensions = true;
        public bool UseEscapedUnicode = true;
        public bool EnableAnonymousTypes;

        public bool SerializeNullValues;

        public bool UseValuesOfEnums;

        /// <summary>
        /// Server time as DateTime while em milliseconds making it 
        /// easier to sync with client..
        /// </summary>
        public bool DateTimeMilliseconds;
    }
}
