using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Text.RuleEngine.Rules;
using System.Globalization;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule that defines the addition of DateTimes to a string
    /// </summary>
    public class Rule_DateTimeAdd : Rule_Base
    {
        #region Enumerations

        /// <summary>
        /// Format of the resulting DateTime
        /// </summary>
        public enum Format
        {
            /// <summary>
            /// Short date pattern
            /// </summary>
            Short_date,
            /// <summary>
            /// Long date pattern
            /// </summary>
            Long_date,
            /// <summary>
            /// Short Time pattern
            /// </summary>
            Short_time,
            /// <summary>
            /// Long Time pattern
            /// </summary>
            Long_time,
            /// <summary>
            /// General Short time pattern
            /// </summary>
            General_short_time,
            /// <summary>
            /// General Long time pattern
            /// </summary>
            General_long_time,
            /// <summary>
            /// Full Short Time pattern
            /// </summary>
            Full_short_time,
            /// <summary>
            /// Full Long Time pattern
            /// </summary>
            Full_long_time,
            /// <summary>
            /// Month day pattern
            /// </summary>
            Month_day,
            /// <summary>
            /// Month year pattern
            /// </summary>
            Year_month,
            /// <summary>
            /// Internet pattern
            /// </summary>
            Internet,
            /// <summary>
            /// Sortable datetime pattern
            /// </summary>
            Sortable,
            /// <summary>
            /// Custom pattern
            /// </summary>
            Custom
        }

        /// <summary>
        /// Steps between each item
        /// </summary>
        public enum Step
        {
            /// <summary>
            /// Add seconds
            /// </summary>
            Second,
            /// <summary>
            /// Add minutes
            /// </summary>
            Minute,
            /// <summary>
            /// Add hours
            /// </summary>
            Hour,
            /// <summary>
            /// Add days
            /// </summary>
            Day,
            /// <summary>
            /// Add weeks
            /// </summary>
            Week,
            /// <summary>
            /// Add months
            /// </summary>
            Month,
            /// <summary>
            /// Add years
            /// </summary>
            Year
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Created lazily by EnsureTextAction, so it stays null until Position is first read or
        /// set.
        /// </summary>
        private AddTextAction _ataAdd;
        /// <summary>
        /// The default start is taken from the clock when the rule is constructed, not when it is
        /// processed.
        /// </summary>
        private DateTime _dtStart = DateTime.Now;
        private int _intStepAmount = 1;
        private Step _stepType = Step.Day;
        private Format _fmtDisplay = Format.General_long_time;
        /// <summary>
        /// Only used when Display is Custom; it is placed inside a "{0:...}" format item by the
        /// processor.
        /// </summary>
        private string _strDisplay = "yyyy-MM-dd HH.mm.ss";
        /// <summary>
        /// Kept in step with _ciRegion: RegionName always stores the name of the culture that was
        /// actually resolved.
        /// </summary>
        private string _strRegion = CultureInfo.CurrentCulture.Name;
        private CultureInfo _ciRegion = CultureInfo.CurrentCulture;
        private string _strTextPadding = " - ";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for Rule_DateTimeAdd
        /// </summary>
        public Rule_DateTimeAdd(){ }

        #endregion

        #region Public Properties

        /// <summary>
        /// Name of the rule type
        /// </summary>
        [IgnoreDataMember]
        public override string TypeName
        {
            get { return "Add Date/Time"; }
        }

        /// <summary>
        /// Starting DateTime
        /// </summary>
        public DateTime Start
        {
            get { return _dtStart; }
            // Each setter below raises NotifyRuleChanged only when the value really differs, so
            // assigning the same value twice fires no change.
            set
            {
                if (!Object.Equals(_dtStart, value))
                {
                    _dtStart = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Amount between each item
        /// </summary>
        public int StepAmount
        {
            get { return _intStepAmount; }
            set
            {
                if (!Object.Equals(_intStepAmount, value))
                {
                    _intStepAmount = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// What step is taken between up each item
        /// </summary>
        public Step StepType
        {
            get { return _stepType; }
            set
            {
                if (!Object.Equals(_stepType, value))
                {
                    _stepType = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// How the new date/time will be formatted
        /// </summary>
        public Format Display
        {
            get { return _fmtDisplay; }
            set
            {
                if (!Object.Equals(_fmtDisplay, value))
                {
                    _fmtDisplay = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// How the new date/time will be formatted when custom formatting is chosen
        /// </summary>
        public string DisplayManual
        {
            get { return _strDisplay; }
            set
            {
                if (!Object.Equals(_strDisplay, value))
                {
                    _strDisplay = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Custom region of the pattern
        /// </summary>
        public string RegionName
        {
            get { return _strRegion; }
            set
            {
                // An unknown or invalid culture name falls back to the current culture instead of
                // throwing out of the setter.
                if (!Object.Equals(_strRegion, value))
                {
                    try
                    {
                        _ciRegion = CultureInfo.GetCultureInfo(value);
                    }
                    catch (Exception)
                    {
                        _ciRegion = CultureInfo.CurrentCulture;
                    }

                    // Don't want no blank strings
                    _strRegion = _ciRegion.Name;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Region used for datetime conversion
        /// </summary>
        [IgnoreDataMember]
        public CultureInfo Region
        {
            get { return _ciRegion; }
        }

        /// <summary>
        /// Padding to use when placing the datetime inside of other strings
        /// </summary>
        public string TextPadding
        {
            get { return _strTextPadding; }
            set
            {
                if (!Object.Equals(_strTextPadding, value))
                {
                    _strTextPadding = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Where in the string the timestamp should be placed
        /// </summary>
        public AddTextAction Position
        {
            get
            {
                // Reading Position never returns null; a default action owned by this rule is
                // created on first access.
                EnsureTextAction();
                return _ataAdd;
            }
            set
            {
                // A null value throws here when setting Owner, so callers must pass an instance.
                _ataAdd = value;
                _ataAdd.Owner = this;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Creates a processor for this rule
        /// </summary>
        /// <returns></returns>
        protected override Processor_Base CreateProcessor()
        {
            // The processor copies the rule's settings when built, so later edits to this rule do
            // not reach an existing processor.
            return new Processor_DateTimeAdd(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures the position text action has been initialized
        /// </summary>
        private void EnsureTextAction()
        {
            if (_ataAdd == null)
            {
                _ataAdd = new AddTextAction {Owner = this};
            }
        }

        #endregion
    }
}
