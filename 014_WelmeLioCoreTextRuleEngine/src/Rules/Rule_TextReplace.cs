/*
 * Holds search-and-replace settings: the search text, its replacement, and the options for case,
 * whole word, accents and search mode (plain, wildcard or regular expression). TypeName reads Find
 * Text or Replace Text depending on MatchOnly. Each setter notifies only when the value changes.
 * CreateProcessor creates a Processor_TextReplace from the rule.
 */
namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    using System;
    using System.Xml.Serialization;
    using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

    /////////////////////////////////////////////////////

    /// <summary>Finds or replaces a piece of text</summary>
    public class Rule_TextReplace
        : Rule_Base
    {
        /////////////////////////////////////////////////////

        public enum SearchOptions
        {
            Normal,
            Wildcard,
            Regular_Expression
        }

        /////////////////////////////////////////////////////

        private string _strSearchFor = string.Empty;
        /// <summary>
        /// Until a replacement is set, new rules use ### as the replacement text, and the search
        /// text starts out empty.
        /// </summary>
        private string _strReplaceWith = "###";
        /// <summary>
        /// Defaults: case-insensitive, accents respected, whole word off and Normal search mode.
        /// </summary>
        private bool _bMatchCase = false;
        private SearchOptions _soOptions = SearchOptions.Normal;
        private bool _bWholeWord = false;
        private bool _bIgnoreAccents = false;

        /////////////////////////////////////////////////////

        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                // The name depends on MatchOnly, and Processor_Base copies TypeName at
                // construction, so a processor built before MatchOnly changes keeps the old name.
                if (MatchOnly)
                {
                    return "Find Text";
                }

                return "Replace Text";
            }
        }

        /////////////////////////////////////////////////////

        public string SearchFor
        {
            get { return _strSearchFor; }
            set
            {
                // The comparison is ordinal and case-sensitive, so changing only the letter case
                // counts as a change and notifies.
                if (!string.Equals(_strSearchFor, value))
                {
                    _strSearchFor = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public string ReplaceWith
        {
            get { return _strReplaceWith; }
            set
            {
                // Null and empty are distinct values for this check, so switching between them
                // notifies.
                if (!string.Equals(_strReplaceWith, value))
                {
                    _strReplaceWith = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public bool MatchCase
        {
            get { return _bMatchCase; }
            set
            {
                if (!_bMatchCase.Equals(value))
                {
                    _bMatchCase = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public bool WholeWord
        {
            get { return _bWholeWord; }
            set
            {
                if (!_bWholeWord.Equals(value))
                {
                    _bWholeWord = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public bool IgnoreAccents
        {
            get { return _bIgnoreAccents; }
            set
            {
                if (!_bIgnoreAccents.Equals(value))
                {
                    _bIgnoreAccents = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public SearchOptions SearchType
        {
            get { return _soOptions; }
            set
            {
                // Changing the search mode notifies in the same way as the text and flag setters.
                if (!_soOptions.Equals(value))
                {
                    _soOptions = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        protected override Processor_Base CreateProcessor()
        {
            // The processor receives this rule and its current settings.
            return new Processor_TextReplace(this);
        }
    }
}
