//********************************
// Class: Rule_SplitName
// An object for the Split Name rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the split-name rule: the separator to split on, the action (swap,
    /// move, copy or delete) and two integer positions. Each setter notifies only on a real change.
    /// </summary>
    public class Rule_SplitName : Rule_Base
    {
        public enum SplitAction
        {
            Swap,
            Move,
            Copy,
            Delete
        }

        /// <summary>
        /// These have no initialiser, so Action starts as Swap and Position1 as 0, while Position2
        /// starts at 1 and the separator at a hyphen.
        /// </summary>
        private SplitAction _saAction;
        private int _nPosition1;

        private string _strSplitOn = "-";
        private int _nPosition2 = 1;

        public Rule_SplitName()
        {
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Split Name";

            }
        }

        public string SplitOn
        {
            get { return _strSplitOn; }
            set
            {
                var oldValue = _strSplitOn;
                _strSplitOn = value;
                // object.Equals is used so a null separator on either side compares without
                // throwing.
                if (!object.Equals(oldValue, _strSplitOn)) this.NotifyRuleChanged();
            }
        }

        public SplitAction Action
        {
            get { return _saAction; }
            set
            {
                var oldValue = _saAction;
                _saAction = value;
                if (!oldValue.Equals(_saAction)) this.NotifyRuleChanged();
            }
        }

        /// <summary>
        /// Neither position is range-checked here; negative values, or values past the number of
        /// parts, are stored as given.
        /// </summary>
        public int Position1
        {
            get { return _nPosition1; }
            set
            {
                var oldValue = _nPosition1;
                _nPosition1 = value;
                if (!oldValue.Equals(_nPosition1)) this.NotifyRuleChanged();
            }
        }

        public int Position2
        {
            get { return _nPosition2; }
            set
            {
                var oldValue = _nPosition2;
                _nPosition2 = value;
                if (!oldValue.Equals(_nPosition2)) this.NotifyRuleChanged();
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Returns a new Processor_SplitName bound to this rule.
            return new Processor_SplitName(this);
        }

        #endregion Processor

    }
}
