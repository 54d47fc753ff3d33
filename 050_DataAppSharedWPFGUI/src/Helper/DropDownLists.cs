/*
 * Builds the labelled choice lists that settings panels bind to; the encoding list is a lazy
 * sequence, one entry per yield, pairing a display label with its EncodingSupported value in the
 * order shown.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Helper;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataApp.Shared.WPFGUI.Helper
{
    /// <summary>
    /// The choice lists the settings panels show.
    /// </summary>
    public static class DropDownLists
    {
        /// <summary>
        /// The text encodings written; includeSpecific adds the choice of any system encoding.
        /// </summary>
        public static IEnumerable<ListEntry<EncodingSupported>> GetTextFileEncoding(bool includeSpecific)
        {
            // Entries come out in display order, so a list built from this sequence shows UTF-8 as
            // its first choice.
            yield return new ListEntry<EncodingSupported>("UTF-8", EncodingSupported.UTF8);
            yield return new ListEntry<EncodingSupported>("UTF-8 (no BOM)", EncodingSupported.UTF8_NOBOM);
            yield return new ListEntry<EncodingSupported>("UTF-16 Little Endian", EncodingSupported.UTF16_LE);
            yield return new ListEntry<EncodingSupported>("UTF-16 Big Endian", EncodingSupported.UTF16_BE);
            yield return new ListEntry<EncodingSupported>("UTF-32 Little Endian", EncodingSupported.UTF32_LE);
            yield return new ListEntry<EncodingSupported>("UTF-32 Big Endian", EncodingSupported.UTF32_BE);
            yield return new ListEntry<EncodingSupported>("UTF-7", EncodingSupported.UTF7);
            yield return new ListEntry<EncodingSupported>("ANSI", EncodingSupported.ANSI);
            yield return new ListEntry<EncodingSupported>("ASCII", EncodingSupported.ASCII);
            // With includeSpecific false the sequence ends at ASCII after nine entries; true adds
            // Specific as the tenth.
            if (includeSpecific)
                yield return new ListEntry<EncodingSupported>("Specific", EncodingSupported.Specific);
        }
    }
}
