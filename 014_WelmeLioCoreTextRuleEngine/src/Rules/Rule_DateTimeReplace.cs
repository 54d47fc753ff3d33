//********************************
// Class: Rule_DateTimeReplace
// An object for the date/time rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using System.Globalization;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the date/time find-and-replace rule: what to match (a date/time, an
    /// offset or all), how to change the match, and how to write the result. Every setter calls
    /// NotifyRuleChanged only when the stored value really changes, and CreateProcessor passes the
    /// whole object to Processor_DateTimeReplace.
    /// </summary>
    public class Rule_DateTimeReplace : Rule_Base
    {
        /// <summary>
        /// XmlSerializer writes enum values by member name, so renaming a member stops saved rules
        /// from loading. Reordering members changes the default of any field left without an
        /// initialiser, because such a field takes the first member.
        /// </summary>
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

        public enum ReplaceMatch
        {
            DateTime,
            Offset,
            All
        }

        public enum ReplaceOperation
        {
            Keep_Match,
            Replace,
            Add,
            Subtract
        }

        public enum MatchMethod
        {
            Auto,
            Manual
        }

        public enum OffsetPosition
        {
            Front,
            End
        }

        /// <summary>
        /// _matchFormat, _intMatchOffset, _opMatchOffsetAnchor and _roAction have no initialiser,
        /// so they start as Auto, 0, Front and Keep_Match.
        /// </summary>
        private ReplaceMatch _rmMatch = ReplaceMatch.All;
        private MatchMethod _matchFormat;
        /// <summary>
        /// Both DateTime defaults are read from the clock when the rule object is built, so two
        /// rules created at different moments start with different values.
        /// </summary>
        private DateTime _dtMatchDateTime = DateTime.Now;
        private bool _bMatchIncludeTime;
        private string _strMatchExpression = string.Empty;
        private bool _bMatchWholeDateTime = true;
        /// <summary>
        /// Each region is held twice: the name, which is serialized, and the resolved CultureInfo,
        /// which is used. The region setters below keep each pair in step.
        /// </summary>
        private string _strMatchRegion = CultureInfo.CurrentCulture.Name;
        private CultureInfo _ciMatchRegion = CultureInfo.CurrentCulture;
        private int _intMatchOffset;
        private OffsetPosition _opMatchOffsetAnchor;
        private ReplaceOperation _roAction;
        private DateTime _dtActionDateTime = DateTime.Now;
        private bool _bActionIncludeTime;
        private TimeSpan _tsActionTimeSpan = TimeSpan.Zero;
        private Format _fmtOutput = Format.General_long_time;
        /// <summary>
        /// This is a .NET custom format: a four-digit year, two-digit month and day, 24-hour hours,
        /// then minutes and seconds separated by dots instead of colons.
        /// </summary>
        private string _strFormatCustom = "yyyy-MM-dd HH.mm.ss";
        private string _strFormatRegion = CultureInfo.CurrentCulture.Name;
        private CultureInfo _ciFormatRegion = CultureInfo.CurrentCulture;


        public Rule_DateTimeReplace()
        {
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                // XmlIgnore keeps this computed label out of saved rules. MatchOnly comes from
                // Rule_Base, and when it is set the label names the find-only form.
                return this.MatchOnly ? "Find Date/Time" : "Replace Date/Time";
            }
        }

        public ReplaceMatch Match
        {
            get { return _rmMatch; }
            // The new value is stored first and then compared with the saved old one, so assigning
            // the same value again raises no notification. The other value-type setters follow the
            // same pattern.
            set
            {
                var oldValue = _rmMatch;
                _rmMatch = value;
                if (!oldValue.Equals(_rmMatch)) this.NotifyRuleChanged();
            }
        }

        public DateTime MatchDateTime
        {
            get { return _dtMatchDateTime; }
            set 
            {
                var oldValue = _dtMatchDateTime;
                _dtMatchDateTime = value;
                // DateTime.Equals compares ticks only, so a change of Kind with the same ticks
                // does not count as a change.
                if (!oldValue.Equals(_dtMatchDateTime)) this.NotifyRuleChanged();
            }
        }        

        public bool MatchIncludeTime
        {
            get { return _bMatchIncludeTime; }
            set 
            {
                var oldValue = _bMatchIncludeTime;
                _bMatchIncludeTime = value;
                if (!oldValue.Equals(_bMatchIncludeTime)) this.NotifyRuleChanged();
            }
        }

        public MatchMethod MatchFormat
        {
            get { return _matchFormat; }
            set
            {
                var oldValue = _matchFormat;
                _matchFormat = value;
                if (!oldValue.Equals(_matchFormat)) this.NotifyRuleChanged();
            }
        }


        public string MatchExpression
        {
            get { return _strMatchExpression; }
            set
            {
                var oldValue = _strMatchExpression;
                _strMatchExpression = value;
                // object.Equals is used for strings because either side may be null; it treats two
                // nulls as equal and never dereferences oldValue.
                if (!object.Equals(oldValue, _strMatchExpression)) this.NotifyRuleChanged();
            }
        }

        public bool MatchWholeDateTime
        {
            get { return _bMatchWholeDateTime; }
            set
            {
                var oldValue = _bMatchWholeDateTime;
                _bMatchWholeDateTime = value;
                if (!oldValue.Equals(_bMatchWholeDateTime)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// Only this name is serialized. Setting it is the only way MatchRegion changes, so loading
        /// a saved rule through this setter is what restores the culture.
        /// </summary>
        public string MatchRegionName
        {
            get { return _strMatchRegion; }
            set
            {
                // The check uses the raw input before it is normalised. Setting "fr-fr" while
                // "fr-FR" is stored resolves to the same culture but still notifies.
                if (!object.Equals(_strMatchRegion, value))
                {
                    try
                    {
                        // GetCultureInfo throws for a null or unknown name, and the catch then
                        // falls back to the current culture. An unrecognised name such as "xx-BAD"
                        // is therefore stored as the current culture's name, not as typed.
                        _ciMatchRegion = CultureInfo.GetCultureInfo(value);
                    }
                    catch (Exception)
                    {
                        _ciMatchRegion = CultureInfo.CurrentCulture;
                    }

                    // The stored name is taken from the resolved culture, so it is always the
                    // canonical form and always agrees with _ciMatchRegion.
                    _strMatchRegion = _ciMatchRegion.Name;
                    this.NotifyRuleChanged();
                }
            }
        }

        // to be used by other classes, cannot be saved to serializer
        [XmlIgnore]
        public CultureInfo MatchRegion
        {
            // This is a read-only view of the culture resolved by MatchRegionName; its Name always
            // equals MatchRegionName.
            get { return _ciMatchRegion; }
        }

        /// <summary>
        /// The offset is not range-checked here; zero and negative values are stored as given.
        /// </summary>
        public int MatchOffset
        {
            get { return _intMatchOffset; }
            set
            {
                var oldValue = _intMatchOffset;
                _intMatchOffset = value;
                if (!oldValue.Equals(_intMatchOffset)) this.NotifyRuleChanged();
            }
        }

        public OffsetPosition MatchOffsetAnchor
        {
            get { return _opMatchOffsetAnchor; }
            set
            {
                var oldValue = _opMatchOffsetAnchor;
                _opMatchOffsetAnchor = value;
                if (!oldValue.Equals(_opMatchOffsetAnchor)) this.NotifyRuleChanged();
            }
        }


        public ReplaceOperation Action
        {
            get { return _roAction; }
            set
            {
                var oldValue = _roAction;
                _roAction = value;
                if (!oldValue.Equals(_roAction)) this.NotifyRuleChanged();
            }
        }

        public DateTime ActionDateTime
        {
            get { return _dtActionDateTime; }
            set
            {
                var oldValue = _dtActionDateTime;
                _dtActionDateTime = value;
                if (!oldValue.Equals(_dtActionDateTime)) this.NotifyRuleChanged();
            }
        }

        public bool ActionIncludeTime
        {
            get { return _bActionIncludeTime; }
            set 
            {
                var oldValue = _bActionIncludeTime;
                _bActionIncludeTime = value;
                if (!oldValue.Equals(_bActionIncludeTime)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// The time span starts at TimeSpan.Zero and is compared by ticks, so any different
        /// duration notifies.
        /// </summary>
        public TimeSpan ActionTimeSpan
        {
            get { return _tsActionTimeSpan; }
            set
            {
                var oldValue = _tsActionTimeSpan;
                _tsActionTimeSpan = value;
                if (!oldValue.Equals(_tsActionTimeSpan)) this.NotifyRuleChanged();
            }
        }

        public Format OutputFormat
        {
            get { return _fmtOutput; }
            set
            {
                var oldValue = _fmtOutput;
                _fmtOutput = value;
                if (!oldValue.Equals(_fmtOutput)) this.NotifyRuleChanged();
            }
        }

        public string FormatCustom
        {
            get { return _strFormatCustom; }
            set
            {
                var oldValue = _strFormatCustom;
                _strFormatCustom = value;
                if (!object.Equals(oldValue, _strFormatCustom)) this.NotifyRuleChanged();
            }
        }

        public string FormatRegionName
        {
            get { return _strFormatRegion; }
            set
            {
                // This uses the same resolve-and-fallback steps as MatchRegionName, applied to the
                // output culture exposed by FormatRegion.
                if (!object.Equals(_strFormatRegion, value))
                {
                    try
                    {
                        _ciFormatRegion = CultureInfo.GetCultureInfo(value);
                    }
                    catch (Exception)
                    {
                        _ciFormatRegion = CultureInfo.CurrentCulture;
                    }

                    _strFormatRegion = _ciFormatRegion.Name;
                    this.NotifyRuleChanged();
                }
            }
        }

        // to be used by other classes, cannot be saved to serializer
        [XmlIgnore]
        public CultureInfo FormatRegion
        {
            get { return _ciFormatRegion; }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Each call builds a new Processor_DateTimeReplace and passes it this rule, from which
            // it reads these settings.
            return new Processor_DateTimeReplace(this);
        }

        #endregion Processor

    }
}
