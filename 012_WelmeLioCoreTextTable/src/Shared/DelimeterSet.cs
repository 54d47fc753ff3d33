/*
 * Holds the single-character delimiters of a delimited text format: field open and close quotes,
 * field separator and escape character, with '\0' meaning not set. Presets build common formats,
 * static helpers convert between chars and the text forms used in settings, and predicates
 * classify a set by which delimiters it has. The UpdateFrom methods merge another set into this
 * one under different rules for unset fields. Equals, GetHashCode and ToString all work on the
 * same four fields.
 */
using System;
using System.Globalization;
using System.Text;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.TextTable.Shared
{
    public class DelimeterSet
    {
        #region Fields

        /// <summary>
        /// Each delimiter is '\0' when unset, and the checks throughout the class test against
        /// zero.
        /// </summary>
        private char _fieldOpen;
        private char _fieldClose;
        private char _fieldSeparate;
        private char _escapeCharacter;

        #endregion
        #region Constructors (2)

        public DelimeterSet()
        {
            _fieldOpen = '\0';
            _fieldClose = '\0';
            _fieldSeparate = '\0';
            _escapeCharacter = '\0';
        }

        /// <summary>
        /// A null source yields a set with nothing set, the same as the default constructor.
        /// </summary>
        public DelimeterSet(DelimeterSet tsCopy)
        {
            if (tsCopy == null)
            {
                _fieldOpen = '\0';
                _fieldClose = '\0';
                _fieldSeparate = '\0';
                _escapeCharacter = '\0';
                return;
            }

            _fieldOpen = tsCopy._fieldOpen;
            _fieldClose = tsCopy._fieldClose;
            _fieldSeparate = tsCopy._fieldSeparate;
            _escapeCharacter = tsCopy._escapeCharacter;
        }
        #endregion
        #region Properties (10)

        public char FieldOpen
        {
            get { return _fieldOpen; }
            set { _fieldOpen = value; }
        }

        public char FieldClose
        {
            get { return _fieldClose; }
            set { _fieldClose = value; }
        }

        public char FieldSeparate
        {
            get { return _fieldSeparate; }
            set { _fieldSeparate = value; }
        }

        public char EscapeCharacter
        {
            get { return _escapeCharacter; }
            set { _escapeCharacter = value; }
        }

        /// <summary>
        /// Returns open, close and separator in that order, skipping unset ones and leaving out the
        /// escape character. Duplicates are kept, so the CSV preset gives three chars: quote,
        /// quote, comma. A set with nothing set gives an empty array.
        /// </summary>
        public char[] Delimeters
        {
            get
            {
                StringBuilder sbDelim = new StringBuilder();

                if (_fieldOpen != 0)
                {
                    sbDelim.Append(_fieldOpen);
                }

                if (_fieldClose != 0)
                {
                    sbDelim.Append(_fieldClose);
                }

                if (_fieldSeparate != 0)
                {
                    sbDelim.Append(_fieldSeparate);
                }

                return sbDelim.ToCharArray();
            }
        }

        /// <summary>
        /// Each string property shows its char as a one-character string, or an empty string when
        /// unset. Setting keeps only the first character of the value, so "ab" stores 'a', and null
        /// or empty clears the delimiter.
        /// </summary>
        public string FieldOpenString
        {
            get { return CharToString(_fieldOpen); }
            set { _fieldOpen = StringToChar(value); }
        }

        public string FieldCloseString
        {
            get { return CharToString(_fieldClose); }
            set { _fieldClose = StringToChar(value); }
        }

        public string FieldSeparateString
        {
            get { return CharToString(_fieldSeparate); }
            set { _fieldSeparate = StringToChar(value); }
        }

        public string EscapeCharacterString
        {
            get { return CharToString(_escapeCharacter); }
            set { _escapeCharacter = StringToChar(value); }
        }

        #endregion
        #region Methods (16)

        public static DelimeterSet CreateCSV()
        {
            return new DelimeterSet() { _fieldOpen = '"', _fieldClose = '"', _fieldSeparate = ',' };
        }
        public static DelimeterSet CreatePSV()
        {
            return new DelimeterSet() { _fieldOpen = '"', _fieldClose = '"', _fieldSeparate = '|' };
        }
        public static DelimeterSet CreateTSV()
        {
            return new DelimeterSet() { _fieldOpen = '"', _fieldClose = '"', _fieldSeparate = '\t' };
        }
        /// <summary>
        /// Unlike the other presets this one has no field quotes, so it passes IsBasic.
        /// </summary>
        public static DelimeterSet CreateTAB()
        {
            return new DelimeterSet() { _fieldSeparate = '\t' };
        }

        public static char StringToChar(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return '\0';
            }

            return strValue[0];
        }

        public static string CharToString(char cValue)
        {
            if (cValue == 0)
            {
                return string.Empty;
            }

            return cValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a delimiter from its setting text. Names are matched after trimming and
        /// lowercasing, so " Tab " gives a tab, the two-character text backslash-t also gives a
        /// tab, and "none" clears. Any other text yields its first character, taken from the
        /// untrimmed string.
        /// </summary>
        public static char DecodeChar(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return '\0';
            }

            switch (strValue.Trim().ToLower())
            {
                case "none":
                    return '\0';
                case "cr":
                    return '\r';
                case "nl":
                    return '\n';
                case @"\t":
                case "tab":
                    return '\t';
                case "spc":
                    return ' ';
                default:
                    return strValue[0];
            }
        }

        /// <summary>
        /// Inverse of DecodeChar for the named characters: CR, NL, Tab and Spc decode back because
        /// DecodeChar lowercases its input. An unset char gives an empty string, which decodes back
        /// to '\0'. Other characters are returned as themselves.
        /// </summary>
        public static string EncodeChar(char cValue)
        {
            if (cValue == 0)
            {
                return string.Empty;
            }

            switch (cValue)
            {
                case '\r':
                    return "CR";
                case '\n':
                    return "NL";
                case '\t':
                    return "Tab";
                case ' ':
                    return "Spc";
                default:
                    return cValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A set counts as usable once it has a field separator; null counts as not usable.
        /// </summary>
        public static bool IsMinimum(DelimeterSet taCheck)
        {
            if (taCheck == null)
            {
                return false;
            }

            return taCheck._fieldSeparate != '\0';
        }

        /// <summary>
        /// Basic means a separator with no quotes and no escape. CreateTAB passes, and CreateCSV
        /// fails because of its quotes.
        /// </summary>
        public static bool IsBasic(DelimeterSet taCheck)
        {
            if (taCheck == null)
            {
                return false;
            }

            return taCheck._fieldOpen == '\0'
                && taCheck._fieldClose == '\0'
                && taCheck._fieldSeparate != '\0'
                && taCheck._escapeCharacter == '\0';
        }

        /// <summary>
        /// Both quote characters are needed, so a set with only an opening quote returns false.
        /// </summary>
        public static bool HasOpenClose(DelimeterSet taCheck)
        {
            if (taCheck == null)
            {
                return false;
            }

            return taCheck._fieldOpen != '\0' && taCheck._fieldClose != '\0';
        }

        public static bool HasEscape(DelimeterSet taCheck)
        {
            if (taCheck == null)
            {
                return false;
            }

            return taCheck._escapeCharacter != '\0';
        }

        public void Clear()
        {
            _fieldOpen = '\0';
            _fieldClose = '\0';
            _fieldSeparate = '\0';
            _escapeCharacter = '\0';
        }

        /// <summary>
        /// Copies open, close and separator even when the source leaves them unset, but keeps this
        /// set's escape character unless the source has one. Example: a CSV set with escape '\'
        /// updated from CreateTAB ends up with no quotes, a tab separator, and escape '\' still
        /// set.
        /// </summary>
        public void UpdateFrom(DelimeterSet taCopy)
        {
            if (taCopy == null)
            {
                return;
            }

            _fieldOpen = taCopy._fieldOpen;
            _fieldClose = taCopy._fieldClose;
            _fieldSeparate = taCopy._fieldSeparate;
            _escapeCharacter = taCopy._escapeCharacter == '\0' ? _escapeCharacter : taCopy._escapeCharacter;
        }

        /// <summary>
        /// Only the fields the source sets overwrite this set. Updating from a set holding just '|'
        /// as separator changes the separator and keeps the rest.
        /// </summary>
        public void UpdateFromFilled(DelimeterSet taCopy)
        {
            if (taCopy == null)
            {
                return;
            }

            _fieldOpen = taCopy._fieldOpen == '\0' ? _fieldOpen : taCopy._fieldOpen;
            _fieldClose = taCopy._fieldClose == '\0' ? _fieldClose : taCopy._fieldClose;
            _fieldSeparate = taCopy._fieldSeparate == '\0' ? _fieldSeparate : taCopy._fieldSeparate;
            _escapeCharacter = taCopy._escapeCharacter == '\0' ? _escapeCharacter : taCopy._escapeCharacter;
        }

        /// <summary>
        /// Merges only the quote characters, and each one only when the source sets it.
        /// </summary>
        public void UpdateFromFilledOpenClose(DelimeterSet taCopy)
        {
            if (taCopy == null)
            {
                return;
            }

            _fieldOpen = taCopy._fieldOpen == '\0' ? _fieldOpen : taCopy._fieldOpen;
            _fieldClose = taCopy._fieldClose == '\0' ? _fieldClose : taCopy._fieldClose;
        }

        /// <summary>
        /// Compares all four delimiters; null, or any object that is not a DelimeterSet, is
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DelimeterSet);
        }

        public bool Equals(DelimeterSet other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return _fieldOpen == other._fieldOpen
                && _fieldClose == other._fieldClose
                && _fieldSeparate == other._fieldSeparate
                && _escapeCharacter == other._escapeCharacter;
        }
        /// <summary>
        /// Folds the same four fields that Equals compares into a hash seeded with 17, so the hash
        /// depends only on the fields that decide equality.
        /// </summary>
        public override int GetHashCode()
        {
            return 17
                    .HashObject(_fieldOpen)
                    .HashObject(_fieldClose)
                    .HashObject(_fieldSeparate)
                    .HashObject(_escapeCharacter);
        }

        /// <summary>
        /// Joins the encoded delimiters, escape included, with nothing between them and skipping
        /// unset ones. CSV gives quote, quote, comma, and CreateTAB gives Tab. The parts are not
        /// separated, so the text cannot in general be split back into fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbDelim = new StringBuilder();

            if (_fieldOpen != 0)
            {
                sbDelim.Append(EncodeChar(_fieldOpen));
            }

            if (_fieldClose != 0)
            {
                sbDelim.Append(EncodeChar(_fieldClose));
            }

            if (_fieldSeparate != 0)
            {
                sbDelim.Append(EncodeChar(_fieldSeparate));
            }

            if (_escapeCharacter != 0)
            {
                sbDelim.Append(EncodeChar(_escapeCharacter));
            }

            return sbDelim.ToString();
        }

        #endregion
    }
}
