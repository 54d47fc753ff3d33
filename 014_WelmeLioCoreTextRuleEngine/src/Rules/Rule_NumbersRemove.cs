//********************************
// Class: Rule_NumbersRemove
// An object for the Numbers Remove rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the remove-numbers rule: flags for the front and end of the text,
    /// what to do with numbers in the middle (remove, collapse to a string, or leave), and whether
    /// non-character symbols are included. Every setter notifies only when its value changes.
    /// </summary>
    public class Rule_NumbersRemove : Rule_Base
    {
        /// <summary>
        /// Values are serialized by member name. Leave is the default because the field initialiser
        /// chooses it, not because of its position.
        /// </summary>
        public enum RemoveCentre
        {
            Remove,
            Collapse,
            Leave
        }

        private bool _bRemoveFront = true;
        private bool _bRemoveEnd = true;
        /// <summary>
        /// Defaults are both ends on, the middle left alone, a single space as the collapse text,
        /// and non-characters included.
        /// </summary>
        private RemoveCentre _teAction = RemoveCentre.Leave;
        private string _strCollapseTo = " ";
        private bool _bIncludeNonChars = true;

        public Rule_NumbersRemove()
        {
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Remove Numbers";
            }
        }

        /// <summary>
        /// Remove the front of the name
        /// </summary>
        public bool RemoveFront
        {
            get { return _bRemoveFront; }
            set
            {
                var oldValue = _bRemoveFront;
                _bRemoveFront = value;
                if (!oldValue.Equals(_bRemoveFront)) this.NotifyRuleChanged();
            }
        }

        public bool RemoveEnd
        {
            get { return _bRemoveEnd; }
            set
            {
                var oldValue = _bRemoveEnd;
                _bRemoveEnd = value;
                if (!oldValue.Equals(_bRemoveEnd)) this.NotifyRuleChanged();
            }
        }

        public RemoveCentre CentreAction
        {
            get { return _teAction; }
            set
            {
                var oldValue = _teAction;
                _teAction = value;
                // The action is compared after assignment, so re-selecting the current action
                // raises no NotifyRuleChanged.
                if (!oldValue.Equals(_teAction)) this.NotifyRuleChanged();
            }
        }

        public string CentreCollapseTo
        {
            get { return _strCollapseTo; }
            set
            {
                var oldValue = _strCollapseTo;
                _strCollapseTo = value;
                // object.Equals handles a null old or new value without throwing and treats two
                // nulls as unchanged.
                if (!object.Equals(oldValue, _strCollapseTo)) this.NotifyRuleChanged();
            }
        }

        public bool IncludeNonChars
        {
            get { return _bIncludeNonChars; }
            set
            {
                var oldValue = _bIncludeNonChars;
                _bIncludeNonChars = value;
                if (!oldValue.Equals(_bIncludeNonChars)) this.NotifyRuleChanged();
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Returns a new Processor_NumbersRemove given this rule.
            return new Processor_NumbersRemove(this);
        }

        #endregion Processor
    }
}
