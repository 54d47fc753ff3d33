/*
 * Produces a date/time text for each item by offsetting a start date by the step amount times the
 * context index, formatting it with a chosen culture, and placing it into the source. The
 * constructor copies the rule's settings and calls Initialize, which builds a composite format
 * string once into _strFormat. Every ProcessString call reuses one StringBuilder, so calls on the
 * same instance must not overlap. Slashes and colons are turned into dashes and dots, padding is
 * added depending on where the text lands, and AddTextAction produces the final string.
 */
namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    using System;
    using System.Globalization;
    using System.Text;
    using WelmeLio.Core.Text.RuleEngine.Rules;

    /////////////////////////////////////////////////////

    public class Processor_DateTimeAdd
        : Processor_Base
    {
        #region Variables

        /////////////////////////////////////////////////////

        private readonly DateTime _dtStart;
        /// <summary>
        /// Amount added per index step; its unit comes from _stepType.
        /// </summary>
        private readonly int _intStepAmount;
        private readonly Rule_DateTimeAdd.Step _stepType;
        private readonly Rule_DateTimeAdd.Format _fmtDisplay;
        private readonly string _strDisplay;
        private readonly CultureInfo _ciRegion;
        /// <summary>
        /// Added before and/or after the date text only for the front and end actions, and only on
        /// sides where _ataAdd does not report a boundary.
        /// </summary>
        private readonly string _strTextPadding;
        /// <summary>
        /// Built from the rule's Position; it decides where the date text goes and produces the
        /// final result.
        /// </summary>
        private readonly AddTextAction _ataAdd;

        /////////////////////////////////////////////////////

        private readonly StringBuilder _sbBuffer = new StringBuilder();
        /// <summary>
        /// Composite format such as {0:d}, built by Initialize in the constructor and only read
        /// afterwards.
        /// </summary>
        private string _strFormat;

        #endregion

        #region Constructors

        /////////////////////////////////////////////////////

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
            // Must come after _fmtDisplay and _strDisplay are assigned, because Initialize reads
            // them to build _strFormat.
            Initialize();
        }

        #endregion

        #region Methods

        /////////////////////////////////////////////////////

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strReturn;
            // The offset grows linearly with the index: with a step of 2 Days and Index 3 the date
            // is Start plus 6 days, while a fresh context at -1 gives Start minus 2 days.
            int intStepAmount = _intStepAmount * processorContext.Index;

            // A FormatException from a bad pattern becomes a placeholder. A date pushed past
            // DateTime's range throws ArgumentOutOfRangeException from the Add calls, and that
            // exception is not caught here.
            try
            {
                DateTime dtOut;
                switch (_stepType)
                {
                    case Rule_DateTimeAdd.Step.Second:
                        dtOut = _dtStart.AddSeconds(intStepAmount);
                        break;

                    case Rule_DateTimeAdd.Step.Minute:
                        dtOut = _dtStart.AddMinutes(intStepAmount);
                        break;

                    case Rule_DateTimeAdd.Step.Hour:
                        dtOut = _dtStart.AddHours(intStepAmount);
                        break;

                    case Rule_DateTimeAdd.Step.Day:
                        dtOut = _dtStart.AddDays(intStepAmount);
                        break;

                    case Rule_DateTimeAdd.Step.Week:
                        // Weeks become days times seven, so a step of 1 week at Index 2 adds 14
                        // days.
                        dtOut = _dtStart.AddDays(intStepAmount * 7);
                        break;

                    case Rule_DateTimeAdd.Step.Month:
                        // AddMonths clamps the day to the length of the target month, so the 31st
                        // plus one month lands on the last day of a shorter month.
                        dtOut = _dtStart.AddMonths(intStepAmount);
                        break;

                    case Rule_DateTimeAdd.Step.Year:
                        dtOut = _dtStart.AddYears(intStepAmount);
                        break;

                    default:
                        // Unrecognised step values fall back to days.
                        dtOut = _dtStart.AddDays(intStepAmount);
                        break;
                }

                // Clears the buffer that Initialize also used; the format must already be saved in
                // _strFormat.
                _sbBuffer.Length = 0;
                _sbBuffer.AppendFormat(_ciRegion, _strFormat, dtOut);
                // Culture separators are normalised, so a short date written with slashes comes
                // out with dashes and a time such as 4:05 becomes 4.05.
                _sbBuffer.Replace('/', '-');
                _sbBuffer.Replace(':', '.');
                // Padding applies only to the front and end actions; other actions keep the bare
                // date text.
                switch (_ataAdd.TextAction)
                {
                    case AddTextAction.Action.AddFront:
                    case AddTextAction.Action.AddEnd:
                        if (!_ataAdd.IsAtStart(strSource, _sbBuffer.Length))
                        {
                            _sbBuffer.Insert(0, _strTextPadding);
                        }

                        if (!_ataAdd.IsAtEnd(strSource, _sbBuffer.Length))
                        {
                            _sbBuffer.Append(_strTextPadding);
                        }

                        break;
                }

                strReturn = _sbBuffer.ToString();
            }
            catch (FormatException)
            {
                // A failing format produces the fixed placeholder instead of an exception, and
                // that placeholder is still placed into the source below.
                strReturn = "???";
            }

            // Whatever was produced, date text or placeholder, is combined with the source by
            // AddTextAction.
            return _ataAdd.Process(strSource, strReturn);
        }

        /////////////////////////////////////////////////////

        private void Initialize()
        {
            // Borrows the shared buffer to assemble the format string.
            _sbBuffer.Length = 0;
            // Opens a composite item for argument 0, so a Long_date setting ends up as {0:D}.
            _sbBuffer.Append("{0:");
            switch (_fmtDisplay)
            {
                case Rule_DateTimeAdd.Format.Short_date:
                    _sbBuffer.Append("d");
                    break;

                case Rule_DateTimeAdd.Format.Long_date:
                    _sbBuffer.Append("D");
                    break;

                case Rule_DateTimeAdd.Format.Short_time:
                    _sbBuffer.Append("t");
                    break;

                case Rule_DateTimeAdd.Format.Long_time:
                    _sbBuffer.Append("T");
                    break;

                case Rule_DateTimeAdd.Format.General_short_time:
                    _sbBuffer.Append("g");
                    break;

                case Rule_DateTimeAdd.Format.General_long_time:
                    _sbBuffer.Append("G");
                    break;

                case Rule_DateTimeAdd.Format.Full_short_time:
                    _sbBuffer.Append("f");
                    break;

                case Rule_DateTimeAdd.Format.Full_long_time:
                    _sbBuffer.Append("F");
                    break;

                case Rule_DateTimeAdd.Format.Month_day:
                    _sbBuffer.Append("M");
                    break;

                case Rule_DateTimeAdd.Format.Year_month:
                    _sbBuffer.Append("Y");
                    break;

                case Rule_DateTimeAdd.Format.Internet:
                    _sbBuffer.Append("R");
                    break;

                case Rule_DateTimeAdd.Format.Sortable:
                    // This custom pattern already uses dots in the time part, so no colons remain
                    // for the later replacement.
                    _sbBuffer.Append("yyyy-MM-dd HH.mm.ss");
                    break;

                case Rule_DateTimeAdd.Format.Custom:
                    // The rule's text is inserted verbatim; an invalid pattern only fails when
                    // ProcessString formats a date, where the FormatException is caught.
                    _sbBuffer.Append(_strDisplay);
                    break;

                default:
                    // Unrecognised display values fall back to the short date specifier.
                    _sbBuffer.Append("d");
                    break;
            }

            _sbBuffer.Append("}");
            _strFormat = _sbBuffer.ToString();
        }

        #endregion
    }
}
