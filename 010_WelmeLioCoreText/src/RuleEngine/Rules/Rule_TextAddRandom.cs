using System;
using System.Runtime.Serialization;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule object that will generate random strings of characters to add to files
    /// </summary>
    public class Rule_TextAddRandom : Rule_Base
    {
        #region Private Fields

        private AddTextAction _ataAdd;
        /// <summary>
        /// Lengths are bounded 1..100 by the setters, which also keep MinLength at or below
        /// MaxLength.
        /// </summary>
        private int _intMinLength = 10;
        private int _intMaxLength = 20;

        private bool _bCharsIncludeUpper = true;
        /// <summary>
        /// Weights are stored unchecked; whether they are limited to a range is not enforced here.
        /// </summary>
        private int _decCharsWeightUpper = 100;
        private bool _bCharsIncludeLower = true;
        private int _decCharsWeightLower = 100;
        private bool _bNumbersInclude = true;
        private int _decNumbersWeight = 40;
        private bool _bPunctuationInclude = true;
        private int _decPunctuationWeight = 20;
        private string _strTextPadding = " - ";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for Rule_TextAddRandom
        /// </summary>
        public Rule_TextAddRandom(){ }

        #endregion

        #region Public Properties

        /// <summary>
        /// Name of the rule type
        /// </summary>
        [IgnoreDataMember]
        public override string TypeName
        {
            get { return "Add Random Text"; }
        }

        /// <summary>
        /// Minimum amount of characters to generate
        /// </summary>
        public int MinLength
        {
            get { return _intMinLength; }
            set
            {
                // Clamped to at least 1 and at most the current maximum, e.g. 50 with a maximum of
                // 20 is stored as 20.
                value = Math.Max(1, value);
                value = Math.Min(_intMaxLength, value);
                if (!Object.Equals(_intMinLength, value))
                {
                    _intMinLength = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Maximum amount of characters to generate
        /// </summary>
        public int MaxLength
        {
            get { return _intMaxLength; }
            set
            {
                // Capped at 100 and raised to the current minimum, so a value below MinLength
                // becomes MinLength.
                value = Math.Min(100, value);
                value = Math.Max(_intMinLength, value);
                if (!Object.Equals(_intMaxLength, value))
                {
                    _intMaxLength = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Whether or not to include uppercase letters
        /// </summary>
        public bool IncludeCharactersUpper
        {
            get { return _bCharsIncludeUpper; }
            set
            {
                if (!Object.Equals(_bCharsIncludeUpper, value))
                {
                    _bCharsIncludeUpper = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Weight of the uppercase characters (percentage of total)
        /// </summary>
        public int CharactersWeightUpper
        {
            get { return _decCharsWeightUpper; }
            set
            {
                if (!Object.Equals(_decCharsWeightUpper, value))
                {
                    _decCharsWeightUpper = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Whether or not to include lowercase letters
        /// </summary>
        public bool IncludeCharactersLower
        {
            get { return _bCharsIncludeLower; }
            set
            {
                if (!Object.Equals(_bCharsIncludeLower, value))
                {
                    _bCharsIncludeLower = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Weight of the lowercase characters (percentage of total)
        /// </summary>
        public int CharactersWeightLower
        {
            get { return _decCharsWeightLower; }
            set
            {
                if (!Object.Equals(_decCharsWeightLower, value))
                {
                    _decCharsWeightLower = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Whether or not to numbers
        /// </summary>
        public bool IncludeNumbers
        {
            get { return _bNumbersInclude; }
            set
            {
                if (!Object.Equals(_bNumbersInclude, value))
                {
                    _bNumbersInclude = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Weight of the numbers (percentage of total)
        /// </summary>
        public int NumbersWeight
        {
            get { return _decNumbersWeight; }
            set
            {
                if (!Object.Equals(_decNumbersWeight, value))
                {
                    _decNumbersWeight = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Whether or not to include punctuation marks
        /// </summary>
        public bool IncludePunctuation
        {
            get { return _bPunctuationInclude; }
            set
            {
                if (!Object.Equals(_bPunctuationInclude, value))
                {
                    _bPunctuationInclude = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Weight of the punctuation (percentage of total)
        /// </summary>
        public int PunctuationWeight
        {
            get { return _decPunctuationWeight; }
            set
            {
                if (!Object.Equals(_decPunctuationWeight, value))
                {
                    _decPunctuationWeight = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Padding to apply to results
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
        /// Where in the string the random text should be placed
        /// </summary>
        public AddTextAction Position
        {
            get
            {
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
            return new Processor_TextAddRandom(this);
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
