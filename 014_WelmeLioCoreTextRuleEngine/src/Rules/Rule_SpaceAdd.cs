//********************************
// Class: Rule_SpaceAdd
// An object for the Space Add rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the add-space rule: which characters trigger a space (a character
    /// class, or specific characters) and whether the space goes before, after or around them. Each
    /// setter notifies only on a real change.
    /// </summary>
    public class Rule_SpaceAdd : Rule_Base
    {
        /// <summary>
        /// Values are serialized by name; the first member, Before, is the default for _pExpWhere.
        /// </summary>
        public enum Placement
        {
            Before,
            After,
            Around
        }

        public enum CharacterClass
        {
            Numbers,
            Capital_Letters,
            Lower_Letters,
            Letters,
            Punctuation,
            Specific_Characters
        }
        /// <summary>
        /// This field has no initialiser, so placement starts as Before, the enum's first member.
        /// </summary>
        private Placement _pExpWhere;
        private string _strSpecificChars = "-";
        /// <summary>
        /// The character class defaults to Capital_Letters, while the specific-character string
        /// defaults to a hyphen.
        /// </summary>
        private CharacterClass _ccExpSource = CharacterClass.Capital_Letters;

        /// <summary>
        /// Create the rule
        /// </summary>
        public Rule_SpaceAdd()
        {
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Add Space";
            }
        }

        public CharacterClass ExpandSource
        {
            get { return _ccExpSource; }
            set
            {
                var oldValue = _ccExpSource;
                _ccExpSource = value;
                if (!oldValue.Equals(_ccExpSource)) this.NotifyRuleChanged();
            }
        }

        public string SpecificCharacters
        {
            get { return _strSpecificChars; }
            set
            {
                var oldValue = _strSpecificChars;
                _strSpecificChars = value;
                // object.Equals is used so a null string on either side compares without throwing.
                if (!object.Equals(oldValue, _strSpecificChars)) this.NotifyRuleChanged();
            }
        }

        public Placement ExpandWhere
        {
            get { return _pExpWhere; }
            set
            {
                var oldValue = _pExpWhere;
                _pExpWhere = value;
                if (!oldValue.Equals(_pExpWhere)) this.NotifyRuleChanged();
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Returns a new Processor_SpaceAdd that reads its settings from this rule.
            return new Processor_SpaceAdd(this);
        }

        #endregion Processor
    }
}
