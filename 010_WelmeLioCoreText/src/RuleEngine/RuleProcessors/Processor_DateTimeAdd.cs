/*
 * Builds a date/time stamp for each item in a sequence and inserts it into that item's text. The
 * constructor copies the rule's settings into readonly fields and then calls Initialize, which
 * builds a composite format string once. Each ProcessString call offsets Start by StepAmount times
 * the context Index and formats the result with the rule's culture. It turns '/' into '-' and ':'
 * into '.', adds padding, and hands the stamp to the AddTextAction for placement. One
 * StringBuilder serves both Initialize and every ProcessString call, and it is cleared before each
 * use.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.RuleEngine.Rules;
using System.Globalization;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Worker type that adds a stepped date/time to a string
    /// </summary>
    public class Processor_DateTimeAdd : Processor_Base
    {
        #region Private Fields

        private readonly DateTime _dtStart;
        private readonly int _intStepAmount;
        private readonly Rule_DateTimeAdd.Step _stepType;
        private readonly Rule_DateTimeAdd.Format _fmtDisplay;
        private readonly string _strDisplay;
        private readonly CultureInfo _ciRegion;
        private readonly string _strTextPadding;
        private readonly AddTextAction _ataAdd;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        /// <summary>
        /// Composite format such as "{0:d}", built once by Initialize and reused by every
        /// AppendFormat call.
        /// </summary>
        private string _strFormat;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Processor_DateTimeAdd class.
        /// </summary>
        /// <param name="rbBuild">Rule to use to seed the instance</param>
        public Processor_DateTimeAdd(Rule_DateTimeAdd rbBuild)
            : base(rbBuild)
        {
            _dtStart = rbBuild.Start;
            _intStepAmount = rbBuild.StepAmount;
            _stepType = rbBuild.StepType;
            _fmtDisplay = rbBuild.Display;
            _strDisplay = rbBuild.DisplayManual;
            _ciRegion = rbBuild.Region;
            _strTextPadding = rbBuild.TextPadding;
            _ataAdd = new AddTextAction(rbBuild.Position);
            // Initialize reads _fmtDisplay and _strDisplay, so it must run after they are
            // assigned.
            Initialize();
        }

        #endregion

        #region overrides

        /// <summary>
        /// Processes a file with rule at index
        /// </summary>
        /// <param name="processorContext">Context to run in</param>
        /// <param name="strSource">Source for the date time text</param>
        /// <returns>Formatted string</returns>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            DateTime dtCurrent;
            string strReturn;
            // The offset grows with the processor index: StepAmount 2 at Index 3 gives 6 units.
            // Index 0 gives Start itself, and the context's initial -1 gives one step before
            // Start.
            int intValue = _intStepAmount * processorContext.Index;

            switch (_stepType)
            {
                case Rule_DateTimeAdd.Step.Second:
                    dtCurrent = _dtStart.AddSeconds(intValue);
                    break;
                case Rule_DateTimeAdd.Step.Minute:
                    dtCurrent = _dtStart.AddMinutes(intValue);
                    break;
                case Rule_DateTimeAdd.Step.Hour:
                    dtCurrent = _dtStart.AddHours(intValue);
                    break;
                case Rule_DateTimeAdd.Step.Day:
                    dtCurrent = _dtStart.AddDays(intValue);
                    break;
                case Rule_DateTimeAdd.Step.Week:
                    // Weeks are expressed as days, so StepAmount 2 at Index 3 adds 6 * 7 = 42
                    // days.
                    dtCurrent = _dtStart.AddDays(intValue * 7);
                    break;
                case Rule_DateTimeAdd.Step.Month:
                    dtCurrent = _dtStart.AddMonths(intValue);
                    break;
                case Rule_DateTimeAdd.Step.Year:
                    dtCurrent = _dtStart.AddYears(intValue);
                    break;
                // Any Step value not listed falls back to days.
                default:
                    dtCurrent = _dtStart.AddDays(intValue);
                    break;
            }

            // A custom pattern the formatter rejects becomes "???", which is still placed into the
            // source below.
            try
            {
                // Clears the buffer left over from Initialize or from the previous call.
                _sbBuffer.Length = 0;
                _sbBuffer.AppendFormat(_ciRegion, _strFormat, dtCurrent);
                // Slashes become hyphens and colons become dots, so a time shown as 10:15 comes
                // out as 10.15.
                _sbBuffer.Replace('/', '-');
                _sbBuffer.Replace(':', '.');

                // Add padding for additional text
                switch (_ataAdd.TextAction)
                {
                    // Only the front and end actions get padding, and every other action uses the
                    // bare stamp.
                    case AddTextAction.Action.AddFront:
                    case AddTextAction.Action.AddEnd:
                        // IsAtStart and IsAtEnd are checked against the source and the current
                        // stamp length, and padding is added only on a side where they return
                        // false.
                        if (! _ataAdd.IsAtStart(strSource, _sbBuffer.Length))
                        {
                            _sbBuffer.Insert(0, _strTextPadding);     
                        }
                        if (! _ataAdd.IsAtEnd(strSource, _sbBuffer.Length))
                        {
                            _sbBuffer.Append(_strTextPadding);     
                        }
                        break;
                }

                strReturn = _sbBuffer.ToString();
            }
            catch (FormatException)
            {
                strReturn = "???";
            }

            // The AddTextAction decides where the stamp or "???" goes within strSource.
            return _ataAdd.Process(strSource, strReturn);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the processor
        /// </summary>
        private void Initialize()
        {
            _sbBuffer.Length = 0;
            // The result wraps one format specifier in "{0:" and "}", so AppendFormat applies it
            // to its first argument.
            _sbBuffer.Append("{0:");

            switch (_fmtDisplay)
            {
                case Rule_DateTimeAdd.Format.Short_date:
                    _sbBuffer.Append("d");
                    break;
                case Rule_DateTimeAdd.Format.Long_date:
                    _sbBuffer.Append("D");
                    break;
                case Rule_DateTimeAdd.Format.Full_short_time:
                    _sbBuffer.Append("f");
                    break;
                case Rule_DateTimeAdd.Format.Full_long_time:
                    _sbBuffer.Append("F");
                    break;
                case Rule_DateTimeAdd.Format.General_short_time:
                    _sbBuffer.Append("g");
                    break;
                case Rule_DateTimeAdd.Format.General_long_time:
                    _sbBuffer.Append("G");
                    break;
                case Rule_DateTimeAdd.Format.Month_day:
                    _sbBuffer.Append("M");
                    break;
                case Rule_DateTimeAdd.Format.Internet:
                    _sbBuffer.Append("R");
                    break;
                case Rule_DateTimeAdd.Format.Sortable:
                    // This pattern already uses dots for time separators, so the later ':'
                    // replacement leaves it unchanged.
                    _sbBuffer.Append("yyyy-MM-dd HH.mm.ss");
                    break;
                case Rule_DateTimeAdd.Format.Short_time:
                    _sbBuffer.Append("t");
                    break;
                case Rule_DateTimeAdd.Format.Long_time:
                    _sbBuffer.Append("T");
                    break;
                case Rule_DateTimeAdd.Format.Year_month:
                    _sbBuffer.Append("Y");
                    break;
                case Rule_DateTimeAdd.Format.Custom:
                    // The rule's DisplayManual text is inserted verbatim, so a pattern that breaks
                    // composite syntax, such as one with a brace, surfaces later as the "???"
                    // result.
                    _sbBuffer.Append(_strDisplay);
                    break;
                default:
                    // Unlisted Format values use the short date specifier.
                    _sbBuffer.Append("d");
                    break;
            }

            _sbBuffer.Append("}");
            _strFormat = _sbBuffer.ToString();
        }

        #endregion
    }
}
