//********************************
// Class: Rule_NumbersReplace
// An object for the Numbers Replace rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using System.Globalization;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the find-and-replace-numbers rule. It keeps two parsed values in step
    /// with their text: NumberFind from NumberFindName and NumberReplace from NumberReplaceName,
    /// both parsed with the FormatRegion culture. Any setter that feeds a parse (either text,
    /// Action, or FormatRegionName) runs it again. NotifyRuleChanged fires only when the setter's
    /// own stored value changes.
    /// </summary>
    public class Rule_NumbersReplace : Rule_Base
    {
        public enum ReplaceMatch
        {
            Number,
            Offset,
            All
        }

        /// <summary>
        /// The trailing comma after Divide is allowed by C# and adds no member.
        /// </summary>
        public enum ReplaceOperation
        {
            Keep_Match,
            Replace,
            Add,
            Subtract,
            Multiply,
            Divide,
        }


        public enum OffsetPosition
        {
            Front,
            End
        }

        /// <summary>
        /// Fields that the constructor does not assign keep their type defaults: _decFind 0, both
        /// match flags false, _intOffset 0, _opOffsetAnchor Front, _roAction Keep_Match,
        /// _nDecimalPlaces 0 and _bIncludeThousand false.
        /// </summary>
        private ReplaceMatch _rmMatch;
        private string _strNumberFind;
        private decimal _decFind;
        private bool _bMatchWholeNumber;
        private bool _bMatchDecimalNumber;
        private string _strParseRegion;
        private CultureInfo _ciParseRegion;
        private int _intOffset;
        private OffsetPosition _opOffsetAnchor;
        private ReplaceOperation _roAction;
        private string _strNumberReplace;
        private decimal? _decReplace;
        private int _nDigits;
        private int _nDecimalPlaces;
        private bool _bIncludeThousand;
        private string _strFormatRegion;
        private CultureInfo _ciFormatRegion;

        public Rule_NumbersReplace()
        {
            // Set value for those that are a total pain to make blank
            _rmMatch = ReplaceMatch.All;
            _strNumberFind = string.Empty;
            _strParseRegion = CultureInfo.CurrentCulture.Name;
            _ciParseRegion = CultureInfo.CurrentCulture;
            _strNumberReplace = string.Empty;
            // This starts at 0 rather than null, which matches what UpdateReplaceNumber returns
            // for blank text under the default Keep_Match action.
            _decReplace = new decimal?(0);
            _nDigits = 1;
            _strFormatRegion = CultureInfo.CurrentCulture.Name;
            _ciFormatRegion = CultureInfo.CurrentCulture;
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return (this.MatchOnly ? "Find Numbers" : "Replace Numbers");
            }
        }

        public ReplaceMatch Match
        {
            get { return _rmMatch; }
            set
            {
                var oldValue = _rmMatch;
                _rmMatch = value;
                if (!oldValue.Equals(_rmMatch)) this.NotifyRuleChanged();
            }
        }

        public string NumberFindName
        {
            get { return _strNumberFind; }
            set
            {
                var oldValue = _strNumberFind;
                _strNumberFind = value;

                // The text is parsed on every assignment, even an unchanged one.
                // NumberStyles.Number accepts a sign, the culture's decimal point and its group
                // separators, so "1,234.5" under en-US gives 1234.5. Text that fails to parse
                // leaves _decFind at 0.
                decimal.TryParse(_strNumberFind, NumberStyles.Number, this.FormatRegion, out _decFind);
                if (!object.Equals(oldValue, _strNumberFind)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// This value is read-only and not written by the serializer. It is rebuilt from
        /// NumberFindName whenever that name or the format region is set.
        /// </summary>
        public decimal NumberFind
        {
            get { return _decFind; }
        }

        public bool MatchWholeNumber
        {
            get { return _bMatchWholeNumber; }
            set
            {
                var oldValue = _bMatchWholeNumber;
                _bMatchWholeNumber = value;
                if (!oldValue.Equals(_bMatchWholeNumber)) this.NotifyRuleChanged();
            }
        }

        public bool MatchDecimalNumber
        {
            get { return _bMatchDecimalNumber; }
            set
            {
                var oldValue = _bMatchDecimalNumber;
                _bMatchDecimalNumber = value;
                if (!oldValue.Equals(_bMatchDecimalNumber)) this.NotifyRuleChanged();
            }
        }

        public string ParseRegionName
        {
            get { return _strParseRegion; }
            set
            {
                var oldValue = _strParseRegion;
                try
                {
                    // An unknown or null name throws here, and the catch falls back to the current
                    // culture.
                    _ciParseRegion = CultureInfo.GetCultureInfo(value);
                }
                catch (Exception)
                {
                    _ciParseRegion = CultureInfo.CurrentCulture;
                }

                _strParseRegion = _ciParseRegion.Name;
                // The comparison runs after normalisation, so a notification fires only when the
                // resolved culture name really changes. For example, "fr-fr" while "fr-FR" is
                // stored stays silent.
                if (!object.Equals(oldValue, _strParseRegion)) this.NotifyRuleChanged();
            }
        }

        // to be used by other classes, cannot be saved to serializer
        [XmlIgnore]
        public CultureInfo ParseRegion
        {
            get { return _ciParseRegion; }
        }


        public int Offset
        {
            get { return _intOffset; }
            set {
                var oldValue = _intOffset;
                _intOffset = value;
                if (!oldValue.Equals(_intOffset)) this.NotifyRuleChanged();
            }
        }

        public OffsetPosition OffsetAnchor
        {
            get { return _opOffsetAnchor; }
            set {
                var oldValue = _opOffsetAnchor;
                _opOffsetAnchor = value;
                if (!oldValue.Equals(_opOffsetAnchor)) this.NotifyRuleChanged();
            }
        }

        public ReplaceOperation Action
        {
            get { return _roAction; }
            set { 
                var oldValue = _roAction;
                _roAction = value;

                // The replacement is recomputed because whether blank replacement text is accepted
                // depends on the action.
                _decReplace = this.UpdateReplaceNumber();

                if (!oldValue.Equals(_roAction)) this.NotifyRuleChanged();
            }
        }

        public string NumberReplaceName
        {
            get { return _strNumberReplace; }
            set { 
                var oldValue = _strNumberReplace;
                _strNumberReplace = value;

                // The replacement is parsed on each assignment, so NumberReplace always reflects
                // the current text, action and culture.
                _decReplace = this.UpdateReplaceNumber();

                if (!object.Equals(oldValue, _strNumberReplace)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// Null means the replacement text cannot be used as a number. A value of 0 may be a parsed
        /// zero or an allowed blank.
        /// </summary>
        public decimal? NumberReplace
        {
            get { return _decReplace; }
        }


        public int Digits
        {
            get { return _nDigits; }
            set
            {
                var oldValue = _nDigits;
                _nDigits = value;
                if (!oldValue.Equals(_nDigits)) this.NotifyRuleChanged();
            }
        }

        public int DecimalPlaces
        {
            get { return _nDecimalPlaces; }
            set
            {
                var oldValue = _nDecimalPlaces;
                _nDecimalPlaces = value;
                if (!oldValue.Equals(_nDecimalPlaces)) this.NotifyRuleChanged();
            }
        }

        public bool IncludeThousand
        {
            get { return _bIncludeThousand; }
            set { 
                var oldValue = _bIncludeThousand;
                _bIncludeThousand = value;
                if (!oldValue.Equals(_bIncludeThousand)) this.NotifyRuleChanged();
            }
        }

        public string FormatRegionName
        {
            get { return _strFormatRegion; }
            set
            {
                var oldValue = _strFormatRegion;
                try
                {
                    _ciFormatRegion = CultureInfo.GetCultureInfo(value);
                }
                catch (Exception)
                {
                    _ciFormatRegion = CultureInfo.CurrentCulture;
                }

                _strFormatRegion = _ciFormatRegion.Name;
                // Both numbers are parsed again with the newly resolved culture, so text set
                // before the region is re-read with the right separators, for example when
                // properties are loaded in declaration order. For example, "1,5" gives 15 under
                // en-US but 1.5 under de-DE.
                decimal.TryParse(_strNumberFind, NumberStyles.Number, this.FormatRegion, out _decFind);
                _decReplace = this.UpdateReplaceNumber();
                if (!object.Equals(oldValue, _strFormatRegion)) this.NotifyRuleChanged();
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
            // Returns a new Processor_NumbersReplace given this rule.
            return new Processor_NumbersReplace(this);
        }

        #endregion Processor

        /// <summary>
        /// Turns the replacement text into the number the processor uses, read with the
        /// FormatRegion culture, and returns null when the text cannot serve.
        /// </summary>
        private decimal? UpdateReplaceNumber()
        {
            decimal newDec;
            // A successful parse is returned whatever the action; for example, "2.5" under en-US
            // gives 2.5.
            if (decimal.TryParse(_strNumberReplace, NumberStyles.Number, this.FormatRegion, out newDec))
                return newDec;

            // okay to be blank if we're not replacing
            if (string.IsNullOrEmpty(_strNumberReplace) && _roAction != ReplaceOperation.Replace)
                return 0;

            // This is reached when the text is not numeric, or is blank while Action is Replace.
            // "abc" gives null for every action, and "" or null gives 0 for Add but null for
            // Replace.
            return null;
        }

    }
}
