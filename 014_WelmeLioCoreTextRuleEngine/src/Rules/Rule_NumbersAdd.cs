//********************************
// Class: Rule_NumbersAdd
// An object for the Numbers Add rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the add-numbers rule: start value, step, zero padding, the separator
    /// text, and an AddTextAction for placement. The scalar setters notify only on a change, while
    /// Position manages the action object and its back-reference to this rule.
    /// </summary>
    public class Rule_NumbersAdd : Rule_Base
    {
        /// <summary>
        /// Defaults are Start 1, Step 1, ZeroPadding 1 and separator " - ". None of the numeric
        /// setters range-checks, so zero or negative values are stored as given.
        /// </summary>
        private int _nStart = 1;
        private int _nStep = 1;
        private AddTextAction _ataAdd;
        private int _nZeroPadding = 1;
        private string _strTextPadding = " - ";

        public Rule_NumbersAdd()
        {
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Add Numbers";
            }
        }

        public int Start
        {
            get { return _nStart; }
            set
            {
                var oldValue = _nStart;
                _nStart = value;
                if (!oldValue.Equals(_nStart)) this.NotifyRuleChanged();
            }
        }

        public int Step
        {
            get { return _nStep; }
            set
            {
                var oldValue = _nStep;
                _nStep = value;
                if (!oldValue.Equals(_nStep)) this.NotifyRuleChanged();
            }
        }

        public int ZeroPadding
        {
            get { return _nZeroPadding; }
            set
            {
                var oldValue = _nZeroPadding;
                _nZeroPadding = value;
                if (!oldValue.Equals(_nZeroPadding)) this.NotifyRuleChanged();
            }
        }

        public string TextPadding
        {
            get { return _strTextPadding; }
            set
            {
                var oldValue = _strTextPadding;
                _strTextPadding = value;
                // object.Equals is used so a null old or new separator compares without throwing.
                if (!object.Equals(oldValue, _strTextPadding)) this.NotifyRuleChanged();
            }
        }

        public AddTextAction Position
        {
            // The getter creates the action on first read, so callers never receive null, even
            // when nothing was assigned or loaded.
            get { this.EnsureTextAction(); return _ataAdd; }
            set
            {
                _ataAdd = value;
                // This points the assigned action back at this rule as its Owner; a null value
                // throws NullReferenceException here.
                _ataAdd.Owner = this;
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Builds a new Processor_NumbersAdd that reads these settings from this rule.
            return new Processor_NumbersAdd(this);
        }

        #endregion Processor

        // Ensure member is initialized.
        private void EnsureTextAction()
        {
            if (_ataAdd == null)
            {
                // The new action gets this rule as Owner when it is created, the same
                // back-reference the Position setter sets.
                _ataAdd = new AddTextAction() { Owner = this };
            }
        }
    }
}
