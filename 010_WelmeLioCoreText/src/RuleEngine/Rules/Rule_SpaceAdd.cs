using System;
using System.Runtime.Serialization;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule that adds a space character in specific places in the string
    /// </summary>
    public class Rule_SpaceAdd : Rule_Base
    {
        /// <summary>Where to put the space relative to the matched character</summary>
        private Placement _pExpWhere;
        /// <summary>The characters to match when using Specific_Characters</summary>
        private string _strSpecificChars = "-";
        /// <summary>Which class of characters to add spaces around</summary>
        private CharacterClass _ccExpSource = CharacterClass.Capital_Letters;

        /// <summary>Create a new rule</summary>
        public Rule_SpaceAdd() { }

        /// <summary>Readable class type name</summary>
        [IgnoreDataMember] public override string TypeName { get { return "Add Space"; } }

        /// <summary>Which class of characters to add spaces around</summary>
        public CharacterClass ExpandSource
        {
            // Every setter invalidates the cached processor, because the processor copies these
            // values when built and does not see later edits.
            get { return _ccExpSource; }
            set
            {
                if (!object.Equals(_ccExpSource, value))
                {
                    _ccExpSource = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>The characters to match when using Specific_Characters</summary>
        public string SpecificCharacters
        {
            // Only read when ExpandSource is Specific_Characters; each character of the string is
            // matched on its own.
            get { return _strSpecificChars; }
            set
            {
                if (!object.Equals(_strSpecificChars, value))
                {
                    _strSpecificChars = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>Where to put the space relative to the matched character</summary>
        public Placement ExpandWhere
        {
            get { return _pExpWhere; }
            set
            {
                if (!object.Equals(_pExpWhere, value))
                {
                    _pExpWhere = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary> Create the processor for this rule </summary>
        protected override Processor_Base CreateProcessor()
        {
            return new Processor_SpaceAdd(this);
        }

        #region Enumerations
        /// <summary> class of characters to add spaces around </summary>
        public enum CharacterClass
        {
            /// <summary>
            /// Punctuation is handled by a separate path in the processor, not by ShouldAdd.
            /// </summary>
            Numbers, Capital_Letters, Lower_Letters, Letters, Punctuation, Specific_Characters
        }

        /// <summary> where the space goes relative to the character </summary>
        public enum Placement
        {
            /// <summary>
            /// Around only affects the Punctuation class; the other classes act on Before and After
            /// alone.
            /// </summary>
            Before, After, Around
        }
        #endregion
    }
}
