using System;
using System.Runtime.Serialization;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule that defines the addition of text to a string
    /// </summary>
    public class Rule_TextAdd : Rule_Base
    {
        #region Private Fields

        private AddTextAction _ataAdd;
        /// <summary>
        /// Default text shown for a new rule.
        /// </summary>
        private string _strText = "Text to Insert";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for Rule_TextAdd
        /// </summary>
        public Rule_TextAdd(){ }

        #endregion

        #region Public Methods

        /// <summary>
        /// Name of the rule type
        /// </summary>
        [IgnoreDataMember]
        public override string TypeName
        {
            get { return "Add Text"; }
        }

        /// <summary>
        /// Text to insert
        /// </summary>
        public string Text
        {
            get { return _strText; }
            set 
            {
                if (!Object.Equals(_strText, value))
                {
                    _strText = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Where in the string to insert the text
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
                _ataAdd = value;
                // A null value throws here when setting Owner, so callers must pass an instance.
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
            return new Processor_TextAdd(this);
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
