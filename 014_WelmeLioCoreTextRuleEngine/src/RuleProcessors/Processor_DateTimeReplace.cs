/*
 * Finds date or date-time text in a string, parses each hit with the match culture, and rewrites
 * the chosen hits in a configured output format. The constructor copies the rule's settings into
 * fields and then calls Initialize, which builds the search regex and then the composite format
 * string. ProcessString goes through every regex hit, copies the text between hits unchanged, and
 * decides for each hit whether it is selected: by equal date, by position, or always. A selected
 * value is replaced or shifted, then formatted. The regex build, the format build and each
 * ProcessString call all clear and refill the same _sbBuffer.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.Common;
using static WelmeLio.Core.Text.RuleEngine.Rules.Rule_DateTimeReplace;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    using Format = WelmeLio.Core.Text.RuleEngine.Rules.Rule_DateTimeReplace.Format;
    public class Processor_DateTimeReplace : Processor_Base
    {
        #region Constructor

        public Processor_DateTimeReplace(Rule_DateTimeReplace rbBuild) : base(rbBuild)
        {
            _rmMatch = rbBuild.Match;
            _dtMatchDateTime = rbBuild.MatchDateTime;
            _matchFormat = rbBuild.MatchFormat;
            _strMatchExpression = rbBuild.MatchExpression;
            _bMatchIncludeTime = rbBuild.MatchIncludeTime;
            _bMatchWholeDateTime = rbBuild.MatchWholeDateTime;
            _ciMatchRegion = rbBuild.MatchRegion;
            _intMatchOffset = rbBuild.MatchOffset;
            _opMatchOffsetAnchor = rbBuild.MatchOffsetAnchor;
            _roAction = rbBuild.Action;
            _dtActionDateTime = rbBuild.ActionDateTime;
            _bActionIncludeTime = rbBuild.ActionIncludeTime;
            _tsActionTimeSpan = rbBuild.ActionTimeSpan;
            _fmtOutput = rbBuild.OutputFormat;
            _strFormatCustom = rbBuild.FormatCustom;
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
            return _reDateTime.IsMatch(strSource);
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // A DateTime-mode rule whose target is DateTime.MinValue returns the input unchanged,
            // without scanning it.
            if ((_rmMatch == ReplaceMatch.DateTime) && (_dtMatchDateTime == DateTime.MinValue)) return strSource;

            _sbBuffer.Length = 0;

            MatchCollection aMatches = _reDateTime.Matches(strSource);

            // Stays -1 unless the mode is Offset, so no hit index can equal it in the other modes.
            int nMatchOffset = -1;

            switch (_rmMatch)
            {
                case ReplaceMatch.Offset:
                    switch (_opMatchOffsetAnchor)
                    {
                        case OffsetPosition.Front:
                            nMatchOffset = _intMatchOffset;
                            break;

                        case OffsetPosition.End:
                            // Counts back from the last hit. With 3 hits, offset 0 gives index 2
                            // and offset 1 gives index 1. An offset of 3 or more gives a negative
                            // index, so nothing is selected.
                            nMatchOffset = aMatches.Count - _intMatchOffset - 1;
                            break;
                    }
                    break;
            }

            int nIndex = 0;
            int nAt = 0;

            while (nAt < aMatches.Count)
            {
                Match oMatch = aMatches[nAt];
                Group oGroup = oMatch.Groups[0];
                string strMatch;
                DateTime dtValue;
                bool bMatch = false;

                // Copies the text between the end of the previous hit and the start of this one.
                _sbBuffer.Append(strSource.Substring(nIndex, oGroup.Index - nIndex));

                bool bParsed;

                dtValue = DateTime.MinValue;

                // Manual mode parses the whole hit with the rule's exact format expression. The
                // regex was built from that same expression, so the hit already has its shape.
                if ((_matchFormat == MatchMethod.Manual) &&
                    (!string.IsNullOrEmpty(_strMatchExpression)))
                {
                    strMatch = oMatch.Value;

                    try
                    {
                        bParsed = DateTime.TryParseExact(strMatch, _strMatchExpression, _ciMatchRegion, DateTimeStyles.AssumeLocal | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite, out dtValue);
                    }
                    catch (Exception)
                    {
                        // Any exception from the exact parse is treated as a failed parse, and the
                        // hit is kept as it stood.
                        bParsed = false;
                    }
                }
                else
                {
                    // Auto mode turns each run of non-digits in the date group into the culture's
                    // date separator. Under a slash separator, 1.2.3 becomes 1/2/3, which TryParse
                    // can then read under the culture's field order.
                    strMatch = _reNotNumbers.Replace(oMatch.Groups["date"].Value, _ciMatchRegion.DateTimeFormat.DateSeparator);

                    if (_bMatchIncludeTime)
                    {
                        strMatch += " ";
                        // Only the time group is added, with its separators changed to the
                        // culture's time separator. The ms group is matched, so its text is
                        // replaced along with the rest, but it never reaches the parse string, so
                        // fractional seconds are not in dtValue.
                        strMatch += _reNotNumbers.Replace(oMatch.Groups["time"].Value, _ciMatchRegion.DateTimeFormat.TimeSeparator);
                    }

                    bParsed = DateTime.TryParse(strMatch, _ciMatchRegion, DateTimeStyles.AssumeLocal | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite, out dtValue);
                }

                if (bParsed)
                {
                    switch (_rmMatch)
                    {
                        case ReplaceMatch.DateTime:
                            if (_bMatchIncludeTime)
                            {
                                // With time included the comparison is exact, so the target's time
                                // of day must match to the tick.
                                bMatch = (dtValue == _dtMatchDateTime);
                            }
                            else
                            {
                                // Without time, only the calendar dates are compared.
                                bMatch = (dtValue.Date == _dtMatchDateTime.Date);
                            }
                            break;

                        case ReplaceMatch.Offset:
                            bMatch = (nAt == nMatchOffset);
                            break;

                        case ReplaceMatch.All:
                            bMatch = true;
                            break;
                    }
                }

                if (bMatch)
                {
                    switch (_roAction)
                    {
                        case ReplaceOperation.Replace:
                            if (_bActionIncludeTime)
                            {
                                // Without ActionIncludeTime, the branch below keeps the parsed
                                // time of day on the new date. A hit at 14:30 becomes the action
                                // date at 14:30.
                                dtValue = _dtActionDateTime;
                            }
                            else
                            {
                                dtValue = _dtActionDateTime.Date + dtValue.TimeOfDay;
                            }
                            break;

                        case ReplaceOperation.Add:
                            // Add and Subtract shift the parsed value by the rule's time span. A
                            // result outside the DateTime range throws.
                            dtValue += _tsActionTimeSpan;
                            break;

                        case ReplaceOperation.Subtract:
                            dtValue -= _tsActionTimeSpan;
                            break;
                    }

                    // The selected value is formatted with the format culture, not the culture
                    // used for parsing.
                    _sbBuffer.AppendFormat(_ciFormatRegion, _strFormat, dtValue);
                }
                else
                {
                    // Hits that failed to parse or were not selected are copied as they appeared.
                    _sbBuffer.Append(oGroup.Value);
                }

                nIndex = oGroup.Index + oGroup.Length;
                nAt++;
            }

            // Appends whatever follows the last hit. With no hits, this is the whole input.
            _sbBuffer.Append(strSource.Substring(nIndex, strSource.Length - nIndex));

            return _sbBuffer.ToString();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Builds the search regex first, then the output format. Both are built in the shared
        /// buffer, so each step clears it before starting.
        /// </summary>
        private void Initialize()
        {
            if (_reDateTime == null)
            {
                _sbBuffer.Length = 0;

                // The word boundaries are zero-width, so they keep a date from starting or ending
                // inside a longer word or number without adding to the hit text.
                if (_bMatchWholeDateTime) _sbBuffer.Append(@"\b");

                if ((_matchFormat == MatchMethod.Manual) &&
                    ((!string.IsNullOrEmpty(_strMatchExpression))))
                {
                    _sbBuffer.Append("(");
                    // Turns the format expression into a regex with named groups. The manual parse
                    // path uses only the hit's full value, not those groups.
                    MakeFormatRegex(_strMatchExpression, _sbBuffer);
                    _sbBuffer.Append(")");
                }
                else
                {
                    _sbBuffer.Append("(");
                    // A date is 1 to 4 digits, one separator, 1 or 2 digits, one separator, then 1
                    // to 4 digits. A separator is any single character that is not a word
                    // character or whitespace, so dots, slashes and dashes all qualify.
                    _sbBuffer.Append(@"(?<date>[0-9]{1,4}[^\w\s]{1}[0-9]{1,2}[^\w\s]{1}[0-9]{1,4})");

                    if (_bMatchIncludeTime)
                    {
                        // The time must follow whitespace and has hours and minutes, with optional
                        // seconds, plus an optional fractional part captured as ms.
                        _sbBuffer.Append(@"\s+(?<time>[0-9]{1,2}[^\w\s]{1}[0-9]{1,2}([^\w\s]{1}[0-9]{1,2})?)(?<ms>[^\w\s]{1}[0-9]+)?");
                    }
                    _sbBuffer.Append(")");
                }

                if (_bMatchWholeDateTime) _sbBuffer.Append(@"\b");

                _reDateTime = new Regex(_sbBuffer.ToString(), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }

            if (_strFormat == null)
            {
                _sbBuffer.Length = 0;
                // Builds a composite format such as "{0:d}" so that AppendFormat can apply the
                // format culture.
                _sbBuffer.Append("{0:");
                switch (_fmtOutput)
                {
                    case Format.Short_date: _sbBuffer.Append("d"); break;
                    case Format.Long_date: _sbBuffer.Append("D"); break;
                    case Format.Short_time: _sbBuffer.Append("t"); break;
                    case Format.Long_time: _sbBuffer.Append("T"); break;
                    case Format.General_short_time: _sbBuffer.Append("g"); break;
                    case Format.General_long_time: _sbBuffer.Append("G"); break;
                    case Format.Full_short_time: _sbBuffer.Append("f"); break;
                    case Format.Full_long_time: _sbBuffer.Append("F"); break;
                    case Format.Month_day: _sbBuffer.Append("M"); break;
                    case Format.Year_month: _sbBuffer.Append("Y"); break;
                    case Format.Internet: _sbBuffer.Append("R"); break;
                    // Sortable uses a fixed custom pattern with dots between the time fields.
                    case Format.Sortable: _sbBuffer.Append("yyyy-MM-dd HH.mm.ss"); break;
                    // The custom text is inserted as is, between "{0:" and "}".
                    case Format.Custom: _sbBuffer.Append(_strFormatCustom); break;
                }
                _sbBuffer.Append("}");
                _strFormat = _sbBuffer.ToString();
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Turns a date format mask into a regex. Each run of y, M, d, h, m or s becomes a named
        /// group whose length follows the run. The literal text between runs is copied unescaped,
        /// so characters such as '.' keep their regex meaning. For example, "dd/MM/yyyy" becomes
        /// (?&lt;day&gt;[0-9]{2})/(?&lt;mth&gt;[0-9]{2})/(?&lt;yr&gt;[0-9]{4}). Letters outside the
        /// six, such as H, stay literal text.
        /// </summary>
        public void MakeFormatRegex(string strSource, StringBuilder sbTarget)
        {
            // Matching is case sensitive, which is how M (month) is told apart from m (minute).
            Regex reMask = new Regex(@"([y]+)|([M]+)|([d]+)|([h]+)|([m]+)|([s]+)");
            MatchCollection aMatches = reMask.Matches(strSource);
            string strValue;
            int nIndex = 0;
            int nAt = 0;

            while (nAt < aMatches.Count)
            {
                Match oMatch = aMatches[nAt];
                strValue = oMatch.Value;
                bool bName = false;

                sbTarget.Append(strSource.Substring(nIndex, oMatch.Index - nIndex));

                if (strValue.Length > 0)
                {
                    string strGroup = string.Empty;
                    int nMin = 0;
                    int nMax = 0;

                    switch (strValue[0])
                    {
                        case 'y':
                            strGroup = "yr";
                            // Years have no minimum. "y" gives exactly 2 digits and "yyyy" gives
                            // exactly 4.
                            nMax = Math.Max(strValue.Length, 2);
                            break;

                        case 'M':
                            strGroup = "mth";
                            // A single letter allows 1 or 2 digits, so "M" gives {1,2}, while "MM"
                            // gives exactly {2}.
                            nMin = (strValue.Length < 2) ? 1 : 0;
                            nMax = Math.Max(strValue.Length, 2);
                            // "MMM" matches exactly three letters. From "MMMM" on, the maximum
                            // drops to 0, so the group falls to the "+" branch and matches any run
                            // of letters.
                            bName = (strValue.Length >= 3);
                            if (strValue.Length > 3) nMax = 0;
                            break;

                        case 'd':
                            strGroup = "day";
                            nMin = (strValue.Length < 2) ? 1 : 0;
                            nMax = Math.Max(strValue.Length, 2);
                            break;

                        case 'm':
                            strGroup = "min";
                            nMin = (strValue.Length < 2) ? 1 : 0;
                            nMax = Math.Max(strValue.Length, 2);
                            break;

                        case 'h':
                            strGroup = "hr";
                            nMin = (strValue.Length < 2) ? 1 : 0;
                            nMax = Math.Max(strValue.Length, 2);
                            break;

                        case 's':
                            strGroup = "sec";
                            nMin = (strValue.Length < 2) ? 1 : 0;
                            nMax = Math.Max(strValue.Length, 2);
                            break;
                    }

                    sbTarget.Append(@"(?<");
                    sbTarget.Append(strGroup);
                    sbTarget.Append(@">");
                    sbTarget.Append(bName ? @"[a-z]" : @"[0-9]");

                    // When the maximum is not above the minimum, which happens only for "MMMM" and
                    // longer, an open-ended "+" is used instead of a count.
                    if (nMax > nMin)
                    {
                        sbTarget.Append("{");
                        if (nMin > 0)
                        {
                            sbTarget.Append(nMin);
                            sbTarget.Append(",");
                            sbTarget.Append(nMax);
                        }
                        else
                        {
                            sbTarget.Append(nMax);
                        }
                        sbTarget.Append("}");
                    }
                    else
                    {
                        sbTarget.Append("+");
                    }

                    sbTarget.Append(@")");
                }

                nIndex = oMatch.Index + oMatch.Length;
                nAt++;
            }

            sbTarget.Append(strSource.Substring(nIndex, strSource.Length - nIndex));
        }

        #endregion

        #region Fields

        /// <summary>
        /// A scratch builder shared by Initialize and by each ProcessString call.
        /// </summary>
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly ReplaceMatch _rmMatch;
        private DateTime _dtMatchDateTime;
        private readonly MatchMethod _matchFormat;
        private readonly string _strMatchExpression;
        private readonly bool _bMatchIncludeTime;
        private readonly bool _bMatchWholeDateTime;
        private readonly CultureInfo _ciMatchRegion;
        private readonly int _intMatchOffset;
        private readonly OffsetPosition _opMatchOffsetAnchor;

        private readonly ReplaceOperation _roAction;
        private DateTime _dtActionDateTime;
        private readonly bool _bActionIncludeTime;
        private readonly TimeSpan _tsActionTimeSpan;

        private readonly Format _fmtOutput;
        private readonly string _strFormatCustom;
        private readonly CultureInfo _ciFormatRegion;
        /// <summary>
        /// The composite format string built once by Initialize from the output format.
        /// </summary>
        private string _strFormat;

        /// <summary>
        /// Matches runs of non-digits, so each run of separators collapses to one culture
        /// separator.
        /// </summary>
        private readonly Regex _reNotNumbers = new Regex(@"[^0-9]+", RegexOptions.Compiled);
        /// <summary>
        /// The search regex, built once in Initialize. IsMatch and ProcessString both depend on it.
        /// </summary>
        private Regex _reDateTime;

        #endregion
    }
}
