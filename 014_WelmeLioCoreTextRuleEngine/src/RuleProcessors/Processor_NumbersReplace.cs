/*
 * Finds numbers in a string and rewrites the selected ones. A number can be selected by its value,
 * by its position counted from either end, or in every case. A selected number is then replaced,
 * added to, subtracted from, multiplied or divided. Initialize builds the number regex and a
 * composite format string once at construction. ProcessString copies the text between numbers
 * unchanged, parses each hit with the parse culture and formats computed values with the format
 * culture. A selected number is replaced by fixed name text when the rule has no numeric operand.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.Common;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_NumbersReplace : Processor_Base
    {
        #region Constructor

        public Processor_NumbersReplace(Rule_NumbersReplace rbBuild) : base(rbBuild)
        {
            _rmMatch = rbBuild.Match;
            _strNumberFind = rbBuild.NumberFindName;
            _decFind = rbBuild.NumberFind;
            _bMatchWholeNumber = rbBuild.MatchWholeNumber;
            _bMatchDecimalNumber = rbBuild.MatchDecimalNumber;
            _ciParseRegion = rbBuild.ParseRegion;
            _intOffset = rbBuild.Offset;
            _opOffsetAnchor = rbBuild.OffsetAnchor;

            _roAction = rbBuild.Action;
            _strNumberReplace = rbBuild.NumberReplaceName;
            _decReplace = rbBuild.NumberReplace;

            _nDigits = rbBuild.Digits;
            _nDecimalPlaces = rbBuild.DecimalPlaces;
            _bIncludeThousand = rbBuild.IncludeThousand;
            _ciFormatRegion = rbBuild.FormatRegion;

            Initialize();
        }

        #endregion


        #region Method - override

        public override bool SupportsMatch()

        {
            return true;
        }

        public override bool IsMatch(string strSource)
        {
            return _reNumber.IsMatch(strSource);
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // Number mode with an empty find text returns the input unchanged, without scanning
            // it.
            if ((_rmMatch == Rule_NumbersReplace.ReplaceMatch.Number) && string.IsNullOrEmpty(_strNumberFind)) return strSource;

            _sbBuffer.Length = 0;

            MatchCollection aMatches = _reNumber.Matches(strSource);

            int nMatchOffset = -1;

            switch (_rmMatch)
            {
                case Rule_NumbersReplace.ReplaceMatch.Offset:
                    switch (_opOffsetAnchor)
                    {
                        case Rule_NumbersReplace.OffsetPosition.Front:
                            nMatchOffset = _intOffset;
                            break;

                        case Rule_NumbersReplace.OffsetPosition.End:
                            // Counts back from the last number. With 4 numbers, offset 0 gives
                            // index 3. An offset of 4 or more gives a negative index, and -1 from
                            // the other modes never equals a hit index, so nothing is selected.
                            nMatchOffset = aMatches.Count - _intOffset - 1;
                            break;
                    }
                    break;
            }

            int nIndex = 0;
            int nAt = 0;

            while (nAt < aMatches.Count)
            {
                // The "num" group excludes the word boundaries, so its index and length cover only
                // the digits.
                Group oGroup = aMatches[nAt].Groups["num"];

                _sbBuffer.Append(strSource.Substring(nIndex, oGroup.Index - nIndex));

                var strNumber = oGroup.Value;

                decimal decValue;

                // The parse allows thousands separators, a decimal point and an exponent in the
                // parse culture, so a hit such as "1.5E+3" reads as 1500.
                decimal.TryParse(strNumber, NumberStyles.Number | NumberStyles.AllowExponent, _ciParseRegion, out decValue);

                bool bMatch = false;

                switch (_rmMatch)
                {
                    case Rule_NumbersReplace.ReplaceMatch.Number:
                        // Number mode compares the parsed decimal value, so "2.50" and "2.5" both
                        // equal a target of 2.5.
                        bMatch = (decValue == _decFind);
                        break;

                    case Rule_NumbersReplace.ReplaceMatch.Offset:
                        bMatch = (nAt == nMatchOffset);
                        break;

                    case Rule_NumbersReplace.ReplaceMatch.All:
                        bMatch = true;
                        break;
                }

                if (bMatch)
                {
                    if (_decReplace.HasValue)
                    {
                        switch (_roAction)
                        {
                            case Rule_NumbersReplace.ReplaceOperation.Replace:
                                decValue = _decReplace.Value;
                                break;

                            case Rule_NumbersReplace.ReplaceOperation.Add:
                                decValue += _decReplace.Value;
                                break;

                            case Rule_NumbersReplace.ReplaceOperation.Subtract:
                                decValue -= _decReplace.Value;
                                break;

                            case Rule_NumbersReplace.ReplaceOperation.Multiply:
                                decValue *= _decReplace.Value;
                                break;

                            case Rule_NumbersReplace.ReplaceOperation.Divide:
                                // A zero divisor leaves the value unchanged instead of dividing.
                                if (_decReplace != 0) decValue /= _decReplace.Value;
                                break;
                        }

                        // The value goes through Normalize before formatting.
                        decValue = Normalize(decValue);

                        _sbBuffer.AppendFormat(_ciFormatRegion, _strFormat, decValue);
                    }
                    else
                    {
                        switch (_roAction)
                        {
                            case Rule_NumbersReplace.ReplaceOperation.Replace:
                                // Without a numeric operand, only the Replace action writes the
                                // rule's replacement text in place of the number.
                                _sbBuffer.Append(_strNumberReplace);
                                break;
                        }
                    }
                }
                else
                {
                    // Numbers that are not selected are copied back as they appeared.
                    _sbBuffer.Append(strNumber);
                }

                nIndex = oGroup.Index + oGroup.Length;
                nAt++;
            }

            // Appends the text after the last number. With no numbers, this is the whole input.
            _sbBuffer.Append(strSource.Substring(nIndex, strSource.Length - nIndex));

            return _sbBuffer.ToString();
        }

        /// <summary>
        /// Dividing by one with a long scale leaves the value the same but strips trailing zeros
        /// from its decimal scale, so 2.50 becomes 2.5.
        /// </summary>
        private decimal Normalize(decimal value)
        {
            return value / 1.000000000000000000000000000000000m;
        }
        #endregion


        #region Method - private

        private void Initialize()
        {
            _sbBuffer.Length = 0;
            if (_bMatchWholeNumber) _sbBuffer.Append(@"\b");
            // Digits always start a number. The optional parts below are added only when decimals
            // are matched.
            _sbBuffer.Append(@"(?<num>[0-9]+");
            if (_bMatchDecimalNumber)
            {
                _sbBuffer.Append(@"(");
                // The decimal separator comes from the parse culture and is escaped, so "."
                // matches only a literal dot.
                _sbBuffer.Append(Regex.Escape(_ciParseRegion.NumberFormat.NumberDecimalSeparator));
                _sbBuffer.Append(@"[0-9]+");
                _sbBuffer.Append(@")?");
                _sbBuffer.Append(@"(");
                // The exponent needs an explicit plus sign. IgnoreCase lets "e+5" match as well.
                _sbBuffer.Append(@"E\+[0-9]+");
                _sbBuffer.Append(@")?");
            }
            _sbBuffer.Append(@")");
            if (_bMatchWholeNumber) _sbBuffer.Append(@"\b");

            _reNumber = new Regex(_sbBuffer.ToString(), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

            _sbBuffer.Length = 0;
            _sbBuffer.Append(@"{0:");
            // The format is built from its pieces. Thousands on, 3 digits and 2 decimals give
            // "{0:#,000.00}", which shows 1234.5 as "1,234.50" in a culture with ',' for
            // thousands. No digits and no decimals give "{0:#}".
            if (_bIncludeThousand) _sbBuffer.Append("#,");
            if (_nDigits > 0)
                _sbBuffer.Append('0', Math.Max(1, _nDigits));
            else
                _sbBuffer.Append((_nDecimalPlaces > 0) ? '0' : '#');
            if (_nDecimalPlaces > 0)
            {
                _sbBuffer.Append(@".");
                _sbBuffer.Append('0', _nDecimalPlaces);
            }
            _sbBuffer.Append(@"}");
            _strFormat = _sbBuffer.ToString();
        }

        #endregion


        #region Fields

        private readonly StringBuilder _sbBuffer = new StringBuilder();

        private readonly Rule_NumbersReplace.ReplaceMatch _rmMatch;
        private readonly string _strNumberFind;
        private readonly decimal _decFind;
        private readonly bool _bMatchWholeNumber;
        private readonly bool _bMatchDecimalNumber;
        private readonly CultureInfo _ciParseRegion;
        private readonly int _intOffset;
        private readonly Rule_NumbersReplace.OffsetPosition _opOffsetAnchor;

        private readonly Rule_NumbersReplace.ReplaceOperation _roAction;
        private readonly string _strNumberReplace;
        /// <summary>
        /// The numeric operand. When it is null, the Replace action writes the rule's name text
        /// instead of a computed value.
        /// </summary>
        private decimal? _decReplace;

        private readonly int _nDigits;
        private readonly int _nDecimalPlaces;
        private readonly bool _bIncludeThousand;
        private readonly CultureInfo _ciFormatRegion;

        private Regex _reNumber;
        private string _strFormat;
        #endregion
    }
}
