//********************************
// Class: Rule_TextAddRandom
// An object for the Text Add Random rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the add-random-text rule: a length range, four character groups each
    /// with an include flag and an integer weight, the separator text, and an AddTextAction for
    /// placement. The two length setters clamp against each other, so MinLength stays between 1 and
    /// MaxLength and MaxLength stays between MinLength and 100. The other setters store values as
    /// given and notify only on change.
    /// </summary>
    public class Rule_TextAddRandom : Rule_Base
    {
        private AddTextAction _ataAdd;
        /// <summary>
        /// Defaults are lengths 10 to 20, upper and lower letters weighted 100 each, numbers 40 and
        /// punctuation 20, with every group included.
        /// </summary>
        private int _intMinLength = 10;
        private int _intMaxLength = 20;
        private bool _bCharsIncludeUpper = true;
        private int _decCharsWeightUpper = 100;
        private bool _bCharsIncludeLower = true;
        private int _decCharsWeightLower = 100;
        private bool _bNumbersInclude = true;
        private int _decNumbersWeight = 40;
        private bool _bPunctuationInclude = true;
        private int _decPunctuationWeight = 20;
        private string _strTextPadding = " - ";

        public Rule_TextAddRandom()
        {
        }

        #region Properties

        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Add Random Text";
            }
        }

        public int MinLength
        {
            get { return _intMinLength; }
            set {
                // The value is clamped before the comparison, so input that clamps to the current
                // value raises no notification. With a range of 10 to 20, setting 0 gives 1 and
                // setting 25 gives 20.
                value = Math.Max(1, value);
                value = Math.Min(_intMaxLength, value);
                var oldValue = _intMinLength;
                _intMinLength = value;
                if (!oldValue.Equals(_intMinLength)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// Each bound is checked against the other's current value, so the order of assignment
        /// matters. To move from 10–20 to 30–50, set MaxLength first; setting MinLength first
        /// clamps it to 20.
        /// </summary>
        public int MaxLength
        {
            get { return _intMaxLength; }
            set
            {
                // The cap of 100 is applied first, then the value is raised to at least MinLength.
                // With MinLength 10, setting 150 gives 100 and setting 5 gives 10.
                value = Math.Min(100, value);
                value = Math.Max(_intMinLength, value);
                var oldValue = _intMaxLength;
                _intMaxLength = value;
                if (!oldValue.Equals(_intMaxLength)) this.NotifyRuleChanged();
            }
        }

        public bool IncludeCharactersUpper
        {
            get { return _bCharsIncludeUpper; }
            set
            {
                var oldValue = _bCharsIncludeUpper;
                _bCharsIncludeUpper = value;
                if (!oldValue.Equals(_bCharsIncludeUpper)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// Weights are not range-checked; zero or negative values are stored as given.
        /// </summary>
        public int CharactersWeightUpper
        {
            get { return _decCharsWeightUpper; }
            set
            {
                var oldValue = _decCharsWeightUpper;
                _decCharsWeightUpper = value;
                if (!oldValue.Equals(_decCharsWeightUpper)) this.NotifyRuleChanged();
            }
        }

        public bool IncludeCharactersLower
        {
            get { return _bCharsIncludeLower; }
            set
            {
                var oldValue = _bCharsIncludeLower;
                _bCharsIncludeLower = value;
                if (!oldValue.Equals(_bCharsIncludeLower)) this.NotifyRuleChanged();
            }
        }

        public int CharactersWeightLower
        {
            get { return _decCharsWeightLower; }
            set
            {
                var oldValue = _decCharsWeightLower;
                _decCharsWeightLower = value;
                if (!oldValue.Equals(_decCharsWeightLower)) this.NotifyRuleChanged();
            }
        }

        public bool IncludeNumbers
        {
            get { return _bNumbersInclude; }
            set
            {
                var oldValue = _bNumbersInclude;
                _bNumbersInclude = value;
                if (!oldValue.Equals(_bNumbersInclude)) this.NotifyRuleChanged();
            }
        }

        public int NumbersWeight
        {
            get { return _decNumbersWeight; }
            set
            {
                var oldValue = _decNumbersWeight;
                _decNumbersWeight = value;
                if (!oldValue.Equals(_decNumbersWeight)) this.NotifyRuleChanged();
            }
        }

        public bool IncludePunctuation
        {
            get { return _bPunctuationInclude; }
            set
            {
                var oldValue = _bPunctuationInclude;
                _bPunctuationInclude = value;
                if (!oldValue.Equals(_bPunctuationInclude)) this.NotifyRuleChanged();
            }
        }

        public int PunctuationWeight
        {
            get { return _decPunctuationWeight; }
            set
            {
                var oldValue = _decPunctuationWeight;
                _decPunctuationWeight = value;
                if (!oldValue.Equals(_decPunctuationWeight)) this.NotifyRuleChanged();
            }
        }

        public string TextPadding
        {
            get { return _strTextPadding; }
            set
            {
                var oldValue = _strTextPadding;
                _strTextPadding = value;
                // object.Equals lets a null old or new separator be compared without throwing.
                if (!object.Equals(oldValue, _strTextPadding)) this.NotifyRuleChanged();
            }
        }

        // the AddTextAction object
        public AddTextAction Position
        {
            // The getter creates the action on first read, so callers never receive null.
            get { this.EnsureTextAction(); return _ataAdd; }
            set
            {
                _ataAdd = value;
                // This points the action back at this rule as its Owner; a null value throws
                // NullReferenceException here.
                _ataAdd.Owner = this;
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Returns a new Processor_TextAddRandom given this rule.
            return new Processor_TextAddRandom(this);
        }

        #endregion Processor

        // Ensure member is initialized.
        private void EnsureTextAction()
        {
            if (_ataAdd == null)
            {
                // The new action is created with this rule as Owner, the same link the setter
                // makes.
                _ataAdd = new AddTextAction() { Owner = this };
            }
        }
    }
}
