/*
 * Rewrites numbers found in a string. The constructor copies the rule's settings into fields and
 * then calls Initialize, which builds the number regex and the output format string once.
 * ProcessString walks every regex match and copies the text between matches unchanged. Each number
 * picked by the match mode (a given value, a position counted from the front or end, or all of
 * them) gets the arithmetic action and is written back through the format string. One
 * StringBuilder is reused for setup and for every call, so calls on one instance must not overlap.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Rule = WelmeLio.Core.Text.RuleEngine.Rules.Rule_NumbersReplace;
using WelmeLio.Core.Text.TextFile;
using System.Globalization;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Finds numbers in the string and replaces or recalculates them
    /// </summary>
    public class Processor_NumbersReplace : Processor_Base
    {
        private Rule.ReplaceMatch _rmMatch;

        /// <summary>
        /// Only tested for emptiness; the comparison in Number mode uses _decFind.
        /// </summary>
        private string _strNumberFind = null;
        private decimal _decFind = 0;
        private bool _bMatchWholeNumber = false;
        private bool _bMatchDecimalNumber = false;
        /// <summary>
        /// Supplies the decimal separator for the regex and parses each match; it must be set when
        /// decimal matching is on, because Initialize reads its NumberFormat.
        /// </summary>
        private CultureInfo _ciParseRegion = null;

        private int _intOffset = 0;
        private Rule.OffsetPosition _opOffsetAnchor;

        private Rule.ReplaceOperation _roAction;
        private decimal _decReplace = 0;
        private int _nDigits;
        private int _nDecimalPlaces = 0;
        private CultureInfo _ciFormatRegion = null;

        private Regex _reNumber = null;
        private string _strFormat;

        private StringBuilder _sbBuffer = new StringBuilder();

        /// <summary> Create new processor giving the rule </summary>
        public Processor_NumbersReplace(Rule rbBuild)
            : base(rbBuild)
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
            _decReplace = rbBuild.NumberReplace;
            _nDigits = rbBuild.Digits;
            _nDecimalPlaces = rbBuild.DecimalPlaces;
            _ciFormatRegion = rbBuild.FormatRegion;

            // Must run after every field is copied, because the regex and the format string are
            // built from them.
            Initialize();
        }

        public override bool SupportsMatch()
        { return true; }
        /// <summary>
        /// True when the string holds at least one number this regex would find; nothing is
        /// replaced.
        /// </summary>
        public override bool IsMatch(string strSource)
        {
            return _reNumber.IsMatch(strSource);
        }

        /// <summary> Apply the Selected rules </summary>
        /// <param name="fiFile">The file to process the name for</param>
        /// <param name="strSource">The name to process</param>
        /// <returns>The new name, with all rules applied</returns>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // In Number mode with no name for the searched value, nothing is changed and the
            // source is returned as is.
            if (_rmMatch == Rule.ReplaceMatch.Number && string.IsNullOrEmpty(_strNumberFind))
                return strSource;

            int nOffset = -1;
            int nPrevPos = 0;

            _sbBuffer.Length = 0;

            // Only build the match collection once
            MatchCollection mcNumber = _reNumber.Matches(strSource);

            if (_rmMatch == Rule.ReplaceMatch.Offset)
            {
                switch (_opOffsetAnchor)
                {
                    case Rule.OffsetPosition.Front:
                        nOffset = _intOffset;
                        break;
                    case Rule.OffsetPosition.End:
                        // Counts from the last match: with 4 numbers, offset 0 gives index 3 and
                        // offset 1 gives 2. An offset past either end gives an index no match has,
                        // so nothing changes.
                        nOffset = mcNumber.Count - _intOffset - 1;
                        break;
                }
            }

            for (int i = 0; i < mcNumber.Count; ++i)
            {
                Group grpNumber = mcNumber[i].Groups["num"];

                // Copy till the number starts
                _sbBuffer.Append(strSource.Substring(nPrevPos, grpNumber.Index - nPrevPos));

                // parse the number into the 'number' field, take it out of the buffer.
                string strNumber = grpNumber.Value;

                // parce the number "properly" in case we're dealing with a weird culture
                decimal.TryParse(strNumber, NumberStyles.Number, _ciParseRegion, out decimal decNumber);

                bool bDoChange = false;
                switch (_rmMatch)
                {
                    case Rule.ReplaceMatch.Number:
                        {
                            // Decimal equality ignores scale, so 5.0 in the text equals a find
                            // value of 5.
                            bDoChange = (decNumber == _decFind);
                            break;
                        }
                    case Rule.ReplaceMatch.Offset:
                        {
                            bDoChange = (i == nOffset);
                            break;
                        }
                    case Rule.ReplaceMatch.All:
                        {
                            bDoChange = true;
                            break;
                        }
                }
                if (bDoChange)
                {
                    switch (_roAction)
                    {
                        case Rule.ReplaceOperation.Replace:
                            decNumber = _decReplace;
                            break;
                        case Rule.ReplaceOperation.Add:
                            decNumber += _decReplace;
                            break;
                        case Rule.ReplaceOperation.Subtract:
                            decNumber -= _decReplace;
                            break;
                        case Rule.ReplaceOperation.Multiply:
                            decNumber *= _decReplace;
                            break;
                        case Rule.ReplaceOperation.Divide:
                            // Division by zero is skipped, which leaves the number unchanged but
                            // still reformatted below.
                            if (_decReplace != 0)
                                decNumber /= _decReplace;
                            break;
                        // Keeps the value as parsed; it is still normalised and written through
                        // the format string, so only its appearance can change.
                        case Rule.ReplaceOperation.Keep_Match:
                            break;
                    }
                    // reformat the fraction in case we've got "ddddd.e000000"
                    decNumber = Normalize(decNumber);
                    // Formats with _ciFormatRegion, so the output's decimal separator can differ
                    // from the parse culture's.
                    _sbBuffer.AppendFormat(_ciFormatRegion, _strFormat, decNumber);
                }
                else
                    _sbBuffer.Append(strNumber);

                // record the place where we're after.
                nPrevPos = grpNumber.Index + grpNumber.Length;

            }
            // Copies whatever follows the last number; with no matches this is the whole source.
            _sbBuffer.Append(strSource.Substring(nPrevPos, strSource.Length - nPrevPos));

            return _sbBuffer.ToString();
        }


        /// <summary> Normalises the decimal, dropping trailing zeros from the fraction </summary>
        private decimal Normalize(decimal value)
        {
            // Example: 2.500 becomes 2.5, so the plain {0} format does not print trailing zeros
            // left by parsing or arithmetic.
            return value / 1.000000000000000000000000000000000m;
        }

        private void Initialize()
        {
            _sbBuffer.Length = 0;

            // Letters and digits are both word characters, so with \b on both sides no number
            // matches inside "abc123".
            if (_bMatchWholeNumber)
                _sbBuffer.Append("\\b");

            // Example with decimals on and a culture using '.': the pattern is
            // (?<num>[0-9]+(\.[0-9]+)?), so "3.14" is one number and "3." matches only "3".
            // ProcessString reads the group named num.
            _sbBuffer.Append("(?<num>[0-9]+");
            if (_bMatchDecimalNumber)
            {
                _sbBuffer.Append("(");
                _sbBuffer.Append(Regex.Escape(_ciParseRegion.NumberFormat.NumberDecimalSeparator));
                _sbBuffer.Append("[0-9]+");
                _sbBuffer.Append(")?");
            }
            _sbBuffer.Append(")");

            if (_bMatchWholeNumber)
                _sbBuffer.Append("\\b");

            _reNumber = new Regex(_sbBuffer.ToString(),
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

            _sbBuffer.Length = 0;
            // Example: Digits 3 and DecimalPlaces 2 give {0:000.##}, which writes 7.5 as 007.5;
            // both zero give {0}, which writes the value as is.
            _sbBuffer.Append("{0");
            if (_nDigits > 0 || _nDecimalPlaces > 0)
            {
                _sbBuffer.Append(":");
                // Math.Max forces at least one integer digit when only decimal places are set,
                // giving for example {0:0.##}.
                _sbBuffer.Append('0', Math.Max(1, _nDigits));
            }
            if (_nDecimalPlaces > 0)
            {
                _sbBuffer.Append(".");
                _sbBuffer.Append('#', _nDecimalPlaces);
            }
            _sbBuffer.Append("}");
            _strFormat = _sbBuffer.ToString();
        }
    }
}
