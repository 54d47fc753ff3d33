/*
 * Folds accented and other letter variants down to plain Latin letters, for a whole string or for
 * one char at a time. The static constructor fills two lookup tables once: one maps a char to a
 * single base char, and the other maps a ligature or digraph char to a string of two or three
 * letters. Every public method checks a char against the multi-letter table first, then the
 * single-char table, and finally treats any char in the Unicode NonSpacingMark category as a
 * removable combining accent. A char that matches none of the three is kept unchanged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace WelmeLio.Core.Text.Helper
{
    /// <summary>
    /// A static Diacritics helper class, to Strip Diacritics from a string, or translate charaters into no-Diacritic
    /// </summary>
    public static class DiacriticsHelper
    {
        /// <summary>
        /// Char-to-base-char table, e.g. 'ắ' to 'a' and 'Ẵ' to 'A'. AddListLower and AddListUpper
        /// fill it through indexer writes, so a later entry for the same key replaces an earlier
        /// one instead of throwing.
        /// </summary>
        private static Dictionary<char, char> _diacriticsMappings;
        /// <summary>
        /// Char-to-string table for chars that expand to several letters, e.g. 'ß' to "ss" and 'ʤ'
        /// to "dzh". Every lookup checks it before _diacriticsMappings, so a key present in both
        /// tables yields the string.
        /// </summary>
        private static Dictionary<char, string> _diacriticsDoubleMappings;

        /// <summary>
        /// Runs before the first use of any member, so both tables exist whenever the extension
        /// methods read them; those methods never check the tables for null themselves.
        /// </summary>
        static DiacriticsHelper()
        {
            CheckMappings();
        }

        /// <summary>
        /// Checks if the source string has any Diacritics
        /// </summary>
        /// <param name="source">The source string to check</param>
        /// <returns>True if the string has any Diacritics, otherwise False</returns>
        public static bool HasDiacritics(this string source)
        {
            // Null and empty input both count as having nothing to strip.
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }

            int intSourceLength = source.Length;
            for (int intCheckIndex = 0; intCheckIndex < intSourceLength; intCheckIndex++)
            {
                // Check the single position mapping
                char charValue = source[intCheckIndex];
                // Returns on the first hit; the three checks are the same cases that
                // RemoveDiacritics replaces or drops.
                if (_diacriticsDoubleMappings.ContainsKey(charValue))
                {
                    return true;
                }

                if (_diacriticsMappings.ContainsKey(charValue))
                {
                    return true;
                }

                // NonSpacingMark covers combining accents, such as U+0301 following 'e' in a
                // decomposed é; the precomposed é is caught by the table instead.
                if (CharUnicodeInfo.GetUnicodeCategory(charValue) == UnicodeCategory.NonSpacingMark)
                {
                    return true;
                }
            }

            // No Diacritics found
            return false;
        }
        /// <summary>
        /// Removes all Diacritics from the source string
        /// </summary>
        /// <param name="source">The source string to remove all Diacritics from</param>
        /// <returns>A new string without any Diacritics</returns>
        public static string RemoveDiacritics(this string source)
        {
            // Null also yields an empty string rather than null, so string calls can be chained on
            // the result.
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            // Capacity is the input length, but multi-letter replacements can make the output
            // longer: "Ærø" becomes "Aero", 3 chars in and 4 out, and the builder grows as needed.
            StringBuilder sbTemp = new StringBuilder(source.Length);
            string strTemp;
            char charTemp;
            int intTotalLength = source.Length;
            for (int intCpChar = 0; intCpChar < intTotalLength; intCpChar++)
            {
                // Each UTF-16 unit is handled on its own; a surrogate half is in neither table and
                // is not a NonSpacingMark, so characters outside the Basic Multilingual Plane pass
                // through unchanged.
                char charValue = source[intCpChar];
                // Check the double position mapping
                if (_diacriticsDoubleMappings.TryGetValue(charValue, out strTemp))
                {
                    sbTemp.Append(strTemp);
                    // Skips the later checks so the expansion is the only text appended for this
                    // char.
                    continue;
                }

                // Check the single position mapping
                if (_diacriticsMappings.TryGetValue(charValue, out charTemp))
                {
                    sbTemp.Append(charTemp);
                    continue;
                }

                // If this is not a "Non spacing Mark" then we add it
                if (CharUnicodeInfo.GetUnicodeCategory(charValue) != UnicodeCategory.NonSpacingMark)
                {
                    // Combining marks are dropped silently, so a decomposed "e" plus U+0301 comes
                    // out as "e".
                    sbTemp.Append(charValue);
                }
            }

            return sbTemp.ToString();
        }
        /// <summary>
        /// Takes a single char and transacts it to a non-Diacritic simple string
        /// </summary>
        /// <param name="sourceChar">The char to remove the Diacritics on</param>
        /// <returns>A string of non-Diacritics of the char</returns>
        public static string ToNonDiacritic(this char sourceChar)
        {
            // Same three-step order as RemoveDiacritics, but for one char. The result has zero to
            // three chars, e.g. "" for a combining mark, "a" for 'á' and "dzh" for 'ʤ'.
            string strResult;
            // Check the double position mapping
            if (_diacriticsDoubleMappings.TryGetValue(sourceChar, out strResult))
            {
                return strResult;
            }

            // Check the single position mapping
            if (_diacriticsMappings.TryGetValue(sourceChar, out char charResult))
            {
                return new string(charResult, 1);
            }

            // If this is not a "Non spacing Mark" then we add it
            if (CharUnicodeInfo.GetUnicodeCategory(sourceChar) == UnicodeCategory.NonSpacingMark)
            {
                // A combining mark maps to the empty string, not to itself.
                return string.Empty;
            }

            return new string(sourceChar, 1);
        }

        /// <summary>
        /// Appends the non-Diacritic of the sourceChart, to the provided StringBuilder.
        /// </summary>
        /// <param name="sbTarget">The target StringBuilder</param>
        /// <param name="sourceChar">The character to translate to a non Diacritic</param>
        /// <returns>The target StringBuilder with the new added content.</returns>
        public static StringBuilder AppendNonDiacritic(this StringBuilder sbTarget, char sourceChar)
        {
            // Check the double position mapping
            if (_diacriticsDoubleMappings.TryGetValue(sourceChar, out string strResult))
            {
                // Appends the same text ToNonDiacritic would return, without allocating an
                // intermediate string.
                sbTarget.Append(strResult);
            }
            else
            {
                // Check the single position mapping
                if (_diacriticsMappings.TryGetValue(sourceChar, out char charResult))
                {
                    sbTarget.Append(charResult);
                }
                else
                {
                    // If this is not a "Non spacing Mark" then we add it
                    if (CharUnicodeInfo.GetUnicodeCategory(sourceChar) != UnicodeCategory.NonSpacingMark)
                    {
                        sbTarget.Append(sourceChar);
                    }
                }
            }

            // Returns the builder it was given so calls chain, e.g.
            // sb.AppendNonDiacritic('é').AppendNonDiacritic('ß') appends "ess".
            return sbTarget;
        }

        /// <summary>
        /// Check the Mapping is already initialized
        /// </summary>
        private static void CheckMappings()
        {
            // Each table is built only while it is still null, and the static constructor is the
            // only caller, so the tables are filled once.
            if (_diacriticsMappings == null)
            {
                // AddListLower also registers the upper-case form of each char, so the upper-case
                // calls further down can write keys that are already present; indexer writes keep
                // that from throwing.
                _diacriticsMappings = new Dictionary<char, char>();
                // Lower case
                AddListLower(
                    'a',
                    'á', 'ă', 'ắ', 'ặ', 'ằ', 'ẳ', 'ẵ', 'ǎ', 'â', 'ấ', 'ậ', 'ầ', 'ẩ', 'ẫ', 'ä', 'ạ', 'à', 'ả', 'ā', 'ą', 'å', 'ǻ', 'ã',
                    'ɑ', 'ɐ', 'ɒ', 'ʌ');
                AddListLower(
                   'b',
                   'ḅ', 'ɓ');
                AddListLower(
                   'c',
                   'ć', 'č', 'ç', 'ĉ',
                   'ɕ', 'ċ');
                AddListLower(
                   'd',
                   'ď',
                   'ḓ', 'ḍ', 'ɗ', 'ḏ', 'đ', 'ɖ', 'ð', 'ð');
                AddListLower(
                   'e',
                   'é', 'ĕ', 'ě', 'ê', 'ế', 'ệ', 'ề', 'ể', 'ễ', 'ë', 'ė', 'ẹ', 'è', 'ẻ', 'ē', 'ę', 'ẽ',
                   'ɘ', 'ɜ', 'ə', 'ɛ');
                AddListLower(
                    'f',
                    'ƒ',
                    'ɸ');
                AddListLower(
                    'g',
                    'ǵ', 'ğ', 'ǧ', 'ģ', 'ĝ', 'ġ',
                    'ɠ', 'ḡ', 'ɡ', 'ɣ', 'ʛ');
                AddListLower(
                    'h',
                    'ḫ', 'ĥ', 'ḥ', 'ɦ', 'ẖ', 'ħ',
                    'ɧ');
                AddListLower(
                    'i',
                    'í', 'ĭ', 'ǐ', 'î', 'ï', 'ị', 'ì', 'ỉ', 'ī', 'į', 'ɨ', 'ĩ',
                    'ɩ', 'ı', 'ʅ', 'ɿ', 'ʅ');
                AddListLower(
                    'j',
                    'ǰ', 'ĵ',
                    'ʝ', 'ȷ', 'ɟ', 'ʄ', 'ɟ', 'ʄ', 'ɟ');
                AddListLower(
                   'k',
                   'ķ',
                   'ḳ', 'ƙ', 'ḵ', 'ʞ');
                AddListLower(
                   'l',
                   'ĺ', 'ƚ', 'ɬ', 'ľ', 'ļ', 'ḽ',
                   'ḷ', 'ḹ', 'ḻ', 'ŀ', 'ɫ', 'ɭ', 'ł', 'ƛ');
                AddListLower(
                    'm',
                    'ḿ', 'ṁ', 'ṃ', 'ɱ');
                AddListLower(
                   'n',
                   'ń', 'ň', 'ņ', 'ṋ', 'ṅ', 'ṇ', 'ǹ',
                   'ɲ', 'ṉ', 'ɳ', 'ñ');
                AddListLower(
                   'o',
                   'ó', 'ŏ', 'ǒ', 'ô', 'ố', 'ộ', 'ồ', 'ổ', 'ỗ', 'ö', 'ọ', 'ő', 'ò', 'ỏ', 'ơ', 'ớ', 'ợ', 'ờ', 'ở', 'ỡ', 'ō', 'ǫ', 'ø', 'ǿ', 'õ',
                   'ɔ', 'ɵ', 'ɞ', 'ɞ');
                // Calls with no source chars, like this one for 'p', add nothing, because
                // AddListLower returns early on an empty list.
                AddListLower(
                    'p');
                AddListLower(
                   'q',
                   'ʠ', 'ʗ', 'ĸ');
                AddListLower(
                   'r',
                   'ŕ', 'ř', 'ŗ', 'ṙ', 'ṛ', 'ṝ',
                   'ɾ', 'ṟ', 'ɼ', 'ɽ', 'ɹ', 'ɻ', 'ɺ', 'ʁ');
                AddListLower(
                   's',
                   'ś', 'š', 'ş', 'ŝ', 'ș',
                   'ṡ', 'ṣ', 'ʂ', 'ſ', 'ſ');
                AddListLower(
                   't',
                   'ť', 'ţ', 'ṱ', 'ț', 'ẗ',
                   'ṭ', 'ṯ', 'ʈ', 'ŧ', 'ʇ');
                AddListLower(
                    'u',
                    'ʉ',
                    'ú', 'ŭ', 'ǔ', 'û', 'ü', 'ǘ', 'ǚ', 'ǜ', 'ǖ', 'ụ', 'ű', 'ù', 'ủ', 'ư', 'ứ', 'ự', 'ừ', 'ử', 'ữ', 'ū', 'ų', 'ů', 'ũ',
                    'ʊ', 'ų');
                AddListLower(
                   'v',
                   'ʋ');
                AddListLower(
                   'w',
                   'ẃ', 'ŵ', 'ẅ', 'ẁ',
                   'ʍ', 'ɯ', 'ɰ');
                AddListLower(
                    'x');
                AddListLower(
                   'y',
                   'ý', 'ŷ', 'ÿ', 'ẏ', 'ỵ', 'ỳ', 'ƴ', 'ỷ', 'ȳ', 'ỹ',
                   'ʎ', 'ɥ', 'ʮ', 'ʯ');
                AddListLower(
                   'z',
                   'ź', 'ž',
                   'ʑ', 'ż', 'ẓ', 'ẕ', 'ʐ', 'ƶ');
                // Upper Case
                AddListUpper(
                   'A',
                   'Á', 'Ă', 'Ắ', 'Ặ', 'Ằ', 'Ẳ', 'Ẵ', 'Ǎ', 'Â', 'Ấ', 'Ậ', 'Ầ', 'Ẩ', 'Ẫ', 'Ä', 'Ạ', 'À', 'Ả', 'Ā', 'Ą', 'Å', 'Ǻ', 'Ã');
                AddListUpper(
                   'B',
                   'Ḅ', 'Ɓ');
                AddListUpper(
                   'C',
                   'Ć', 'Č', 'Ç', 'Ĉ', 'Ċ');
                AddListUpper(
                   'D',
                   'Ď',
                   'Ḓ', 'Ḍ', 'Ɗ', 'Ḏ', 'Đ', 'Ð', 'Ð');
                AddListUpper(
                   'E',
                   'É', 'Ĕ', 'Ě', 'Ê', 'Ế', 'Ệ', 'Ề', 'Ể', 'Ễ', 'Ë', 'Ė', 'Ẹ', 'È', 'Ẻ', 'Ē', 'Ę', 'Ẽ',
                   'Ɛ', 'Ə');
                AddListUpper(
                    'F',
                    'Ƒ');
                AddListUpper(
                    'G',
                    'Ǵ', 'Ğ', 'Ǧ', 'Ģ', 'Ĝ', 'Ġ', 'Ḡ');
                AddListUpper(
                    'H',
                    'Ḫ', 'Ĥ', 'Ḥ', 'Ħ');
                AddListUpper(
                    'I',
                    'Í', 'Ĭ', 'Ǐ', 'Î', 'Ï', 'İ', 'Ị', 'Ì', 'Ỉ', 'Ī', 'Į', 'Ĩ');
                AddListUpper(
                    'J',
                    'Ĵ');
                AddListUpper(
                   'K',
                   'Ķ',
                   'Ḳ', 'Ƙ', 'Ḵ');
                AddListUpper(
                   'L',
                   'Ĺ', 'Ƚ', 'Ľ', 'Ļ', 'Ḽ', 'Ḷ', 'Ḹ', 'Ḻ', 'Ŀ', 'Ł');
                AddListUpper(
                    'M',
                    'Ḿ', 'Ṁ', 'Ṃ');
                AddListUpper(
                   'N',
                   'Ń', 'Ň', 'Ņ', 'Ṋ', 'Ṅ', 'Ṇ', 'Ǹ',
                   'Ɲ', 'Ṉ', 'Ñ');
                AddListUpper(
                   'O',
                   'Ó', 'Ŏ', 'Ǒ', 'Ô', 'Ố', 'Ộ', 'Ồ', 'Ổ', 'Ỗ', 'Ö', 'Ọ', 'Ő', 'Ò', 'Ỏ', 'Ơ', 'Ớ', 'Ợ', 'Ờ', 'Ở', 'Ỡ', 'Ō',
                   'Ɵ', 'Ǫ', 'Ø', 'Ǿ', 'Õ', 'Ɔ');
                AddListUpper(
                    'P');
                AddListUpper(
                    'Q');
                AddListUpper(
                   'R',
                   'Ŕ', 'Ř', 'Ŗ', 'Ṙ', 'Ṛ', 'Ṝ', 'Ṟ');
                AddListUpper(
                   'S',
                   'Ś', 'Š', 'Ş', 'Ŝ', 'Ș', 'Ṡ', 'Ṣ');
                AddListUpper(
                   'T',
                   'Ť', 'Ţ', 'Ṱ', 'Ț',
                   'Ṭ', 'Ṯ', 'Ŧ');
                AddListUpper(
                   'U',
                   'Ú', 'Ŭ', 'Ǔ', 'Û', 'Ü', 'Ǘ', 'Ǚ', 'Ǜ', 'Ǖ', 'Ụ', 'Ű', 'Ù', 'Ủ', 'Ư', 'Ứ', 'Ự', 'Ừ', 'Ử', 'Ữ', 'Ū', 'Ų', 'Ů', 'Ũ');
                AddListUpper(
                    'V');
                AddListUpper(
                   'W',
                   'Ẃ', 'Ŵ', 'Ẅ', 'Ẁ');
                AddListUpper(
                    'X');
                AddListUpper(
                   'Y',
                   'Ý', 'Ŷ', 'Ÿ', 'Ẏ', 'Ỵ', 'Ỳ', 'Ƴ', 'Ỷ', 'Ȳ', 'Ỹ');
                AddListUpper(
                   'Z',
                   'Ź', 'Ž', 'Ż', 'Ẓ', 'Ẕ', 'Ƶ');
            }

            // These are the multi-letter mappings
            if (_diacriticsDoubleMappings == null)
            {
                // The collection initializer's Add throws ArgumentException on a repeated key, so
                // each char may appear only once here. The case of each value follows its source:
                // 'ǅ' gives "Dz", 'Ǆ' gives "DZ" and 'ǆ' gives "dz".
                _diacriticsDoubleMappings = new Dictionary<char, string>
                {
                    {'Æ', "Ae"}, //\u00C6\u01FC
                    {'Ǽ', "Ae"}, //\u00C6\u01FC
                    {'ʚ', "oe"}, //\u0153\u0276
                    {'ǲ', "Dz"}, //\u01F2\u01C5
                    {'ǅ', "Dz"}, //\u01F2\u01C5
                    {'Ǳ', "DZ"}, //\u01F1\u01C4
                    {'Ǆ', "DZ"}, //\u01F1\u01C4
                    {'Ĳ', "IJ"},
                    {'ǈ', "Lj"}, //\u01C8
                    {'Ǉ', "LJ"}, //\u01C7
                    {'ǋ', "Nj"}, //\u01CB
                    {'Ǌ', "NJ"}, //\u01CA
                    {'Œ', "Oe"}, //\u0152\u0276
                    {'ɶ', "oe"}, //\u0153\u0276
                    {'Þ', "Th"}, //\u00DE\u00FE
                    {'ẞ', "Ss"}, //\u1E9E/\u00DF
                    {'ʬ', "ww"},
                    {'æ', "ae"}, //\u00E6\u01FD
                    {'ǽ', "ae"}, //\u00E6\u01FD
                    {'ß', "ss"}, //\u1E9E/\u00DF
                    {'ǳ', "dz"}, //\u01F3
                    {'ʣ', "dz"},
                    {'ʥ', "dz"},
                    {'ǆ', "dz"},
                    {'ʒ', "zh"},
                    {'ǯ', "zh"},
                    {'ʓ', "zh"},
                    {'ɝ', "er"},
                    {'ɚ', "er"},
                    {'ﬁ', "fi"},
                    {'ﬂ', "fl"},
                    {'ʃ', "sh"},
                    {'ʆ', "sh"},
                    {'ĳ', "ij"},
                    {'ǉ', "lj"}, //\u01C9
                    {'ʪ', "ls"},
                    {'ʫ', "lz"},
                    {'ŉ', "'n"},
                    {'ǌ', "nj"}, //\u01CC
                    {'ŋ', "ng"},
                    {'Ŋ', "Ng"},
                    {'ʘ', "pc"},
                    {'œ', "oe"}, //\u0153
                    {'þ', "th"}, //\u00FE
                    {'ʨ', "tc"},
                    {'ʦ', "ts"},
                    {'ʤ', "dzh"},
                    {'ʩ', "fng"},
                    {'ɮ', "lzh"},
                    {'ʧ', "tsh"}
                };
            }
        }

        /// <summary>
        /// Maps each variant to mappedTo and derives the upper-case pair with char.ToUpper, so 'ắ'
        /// adds both 'ắ' to 'a' and 'Ắ' to 'A'.
        /// </summary>
        private static void AddListLower(char mappedTo, params char[] mappedFrom)
        {
            // A list with already all additional lower case characters
            if (mappedFrom.Length <= 0)
            {
                // Nothing to add when only the base letter is given.
                return;
            }

            int intTotal = mappedFrom.Length;
            // char.ToUpper uses the current culture, so the derived upper-case keys follow the
            // culture that is active when the type is first used.
            char charMapToUpper = char.ToUpper(mappedTo);
            char charTemp;
            for (int intClc = 0; intClc < intTotal; intClc++)
            {
                // Add the lower character
                charTemp = mappedFrom[intClc];
                // Indexer assignment overwrites, so a char listed twice, in this call or another,
                // keeps its last target instead of throwing.
                _diacriticsMappings[charTemp] = mappedTo;
                // Make the upper character
                charTemp = char.ToUpper(charTemp);
                // Add the upper character, only when different to the lower and to the plain upper
                if (charTemp != mappedFrom[intClc] && charTemp != charMapToUpper)
                {
                    // Skipped when ToUpper returns the char unchanged, as it does for a char with
                    // no upper-case form, or when it returns the plain upper letter, which would
                    // only map that letter to itself.
                    _diacriticsMappings[charTemp] = charMapToUpper;
                }
            }
        }
        /// <summary>
        /// Maps each listed char to mappedTo exactly as given, without deriving any other case
        /// form.
        /// </summary>
        private static void AddListUpper(char mappedTo, params char[] mappedFrom)
        {
            // A list with no additional lower case characters
            if (mappedFrom.Length <= 0)
            {
                // Nothing to add when only the base letter is given.
                return;
            }

            int intTotal = mappedFrom.Length;
            for (int intClc = 0; intClc < intTotal; intClc++)
            {
                _diacriticsMappings[mappedFrom[intClc]] = mappedTo;
            }
        }
    }
}
