//********************************
// Class: Rule_TextAdd
// An object for the Text Add rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the add-text rule: the text to insert and an AddTextAction for
    /// placement. Text notifies on change, and Position creates its action on demand and makes this
    /// rule its Owner.
    /// </summary>
    public class Rule_TextAdd : Rule_Base
    {
        private string _strText = "Text to Insert";
        private AddTextAction _ataAdd;

        public Rule_TextAdd()
        {
        }

        #region Properties

        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Add Text";
            }
        }

        public string Text
        {
            get { return _strText; }
            set
            {
                var oldValue = _strText;
                _strText = value;
                if (!object.Equals(oldValue, _strText)) this.NotifyRuleChanged();
            }
        }

        public AddTextAction Position
        {
            // The getter creates the action on first read, so it never returns null.
            get { this.EnsureTextAction(); return _ataAdd; }
            set
            {
                _ataAdd = value;
                // This sets the back-reference to this rule; a null value throws
                // NullReferenceException here.
                _ataAdd.Owner = this;
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Returns a new Processor_TextAdd that reads these settings from this rule.
            return new Processor_TextAdd(this);
        }

        #endregion Processor

        // Ensure member is initialized.
        private void EnsureTextAction()
        {
            if (_ataAdd == null)
            {
                // The new action gets this rule as Owner, matching what the setter does.
                _ataAdd = new AddTextAction() { Owner = this };
            }
        }
    }
}
