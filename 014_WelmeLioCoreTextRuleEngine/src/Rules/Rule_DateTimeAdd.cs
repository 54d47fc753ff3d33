using System;
using System.Globalization;
using System.Xml.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule_DateTimeAdd. Adds the file date/time to the file name
    /// </summary>
    public class Rule_DateTimeAdd : Rule_Base
    {
        public enum Format
        {
            Short_date,
            Long_date,
            Short_time,
            Long_time,
            General_short_time,
            General_long_time,
            Full_short_time,
            Full_long_time,
            Month_day,
            Year_month,
            Internet,
            Sortable,
            Custom
        }


        public enum Step
        {
            Second,
            Minute,
            Hour,
            Day,
            Week,
            Month,
            Year
        }

        private AddTextAction _ataAdd;
        /// <summary>
        /// Defaults to the moment the rule is constructed, so each new instance starts from a
        /// different time.
        /// </summary>
        private DateTime _dtStart = DateTime.Now;
        private int _intStepAmount = 1;
        private Step _stepType = Step.Day;
        private Format _fmtDisplay = Format.General_long_time;
        private string _strDisplay = "yyyy-MM-dd HH.mm.ss";
        /// <summary>
        /// The culture name and CultureInfo are kept in step; only RegionName is serialised, and
        /// Region is rebuilt from it when it is set.
        /// </summary>
        private string _strRegion = CultureInfo.CurrentCulture.Name;
        private CultureInfo _ciRegion = CultureInfo.CurrentCulture;
        private string _strTextPadding = " - ";

        #region Properties ***************************** PROPERTIES *******************************************************
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Add Date/Time";
            }
        }

        /// <summary>
        /// The start date and time calculations are based off.
        /// </summary>
        public DateTime Start
        {
            get
            {
                return _dtStart;
            }
            set
            {
                if (!Equals(_dtStart, value))
                {
                    _dtStart = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// How many Seconds, Minutes, Hours, Days, Weeks, Months or Years since.
        /// </summary>
        public int StepAmount
        {
            get
            {
                return _intStepAmount;
            }
            set
            {
                if (!Equals(_intStepAmount, value))
                {
                    _intStepAmount = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// The step type from the 'start' date. Seconds, Minutes, Hours, Days, Weeks, Months or Years.
        /// </summary>
        public Step StepType
        {
            get
            {
                return _stepType;
            }
            set
            {
                if (!Equals(_stepType, value))
                {
                    _stepType = value;
                    NotifyRuleChanged();
                }
            }
        }


        /// <summary>
        /// How the date will be displayed, as one of the built in formats.
        /// </summary>
        public Format Display
        {
            get
            {
                return _fmtDisplay;
            }
            set
            {
                if (!Equals(_fmtDisplay, value))
                {
                    _fmtDisplay = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the display pattern to use when the Display member is set to Custom.
        /// </summary>
        public string DisplayManual
        {
            get
            {
                return _strDisplay;
            }
            set
            {
                if (!Equals(_strDisplay, value))
                {
                    _strDisplay = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// The culture name that will be used to format the date/time.
        /// </summary>
        public string RegionName
        {
            get
            {
                return _strRegion;
            }
            set
            {
                if (!Equals(_strRegion, value))
                {
                    try
                    {
                        // An unknown or null culture name falls back to the current culture. The
                        // stored name becomes that culture's name, so reading RegionName back can
                        // differ from what was set.
                        _ciRegion = CultureInfo.GetCultureInfo(value);
                    }
                    catch (Exception)
                    {
                        _ciRegion = CultureInfo.CurrentCulture;   
                    }

                    _strRegion = _ciRegion.Name;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Gets the culture that will be used to format the date / time.
        /// </summary>
        [XmlIgnore]
        public CultureInfo Region
        {
            get
            {
                return _ciRegion;
            }
        }

        /// <summary>
        /// The text that will be added between the rest of the filename and the date/time string.
        /// </summary>
        public string TextPadding
        {
            get
            {
                return _strTextPadding;
            }
            set
            {
                if (!Equals(_strTextPadding, value))
                {
                    _strTextPadding = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Where the date/time string will be added.
        /// </summary>
        public  AddTextAction Position
        {
            get
            {
                EnsureTextAction();
                return _ataAdd;
            }
            // The setter does not notify the owner, so replacing the position does not raise a
            // change. A null value throws when Owner is set on it.
            set
            {
                _ataAdd = value;
                _ataAdd.Owner = this;
            }
        }
        
        #endregion

        protected override Processor_Base CreateProcessor()
        {
            return new Processor_DateTimeAdd(this);
        }

        private void EnsureTextAction()
        {
            // Created on first read so the getter never returns null, and owned by this rule so
            // its changes raise NotifyRuleChanged.
            if (_ataAdd == null)
                _ataAdd = new AddTextAction { Owner = this };
        }
    }
}
