//********************************
// Class: Rule_SpaceRemove
// An object for the Space Remove rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the remove-space rule: the RemoveTabs, RemoveCRNL and RemoveOther
    /// flags, a string of trim characters with front and end switches, and what to do with runs in
    /// the middle (remove, collapse to a string, or leave). Every setter notifies only when its
    /// value changes.
    /// </summary>
    public class Rule_SpaceRemove : Rule_Base
    {
        /// <summary>
        /// Values are written to XML by member name, so renaming Remove, Collapse or Leave stops
        /// saved rules from loading.
        /// </summary>
        public enum TrimCentre
        {
            Remove,
            Collapse,
            Leave
        }

        /// <summary>
        /// By default all three removal flags and both trim ends are on.
        /// </summary>
        private bool _bRemoveTabs = true;
        private bool _bRemoveCRNL = true;
        private bool _bRemoveOther = true;
        /// <summary>
        /// This is a string rather than a char, so it can hold several trim characters; the default
        /// is a single space.
        /// </summary>
        private string _strTrim = " ";
        private bool _bTrimFront = true;
        private bool _bTrimEnd = true;
        /// <summary>
        /// Collapse is set explicitly here; without this initialiser the field would default to
        /// Remove, the first member.
        /// </summary>
        private TrimCentre _teAction = TrimCentre.Collapse;
        private string _strCollapseTo = " ";

        public Rule_SpaceRemove()
        {
        }

        #region Properties

        // For controls to display
        [XmlIgnore]
        public override string TypeName
        {
            get
            {
                return "Remove Space";

            }
        }

        public bool RemoveTabs
        {
            get { return _bRemoveTabs; }
            set
            {
                var oldValue = _bRemoveTabs;
                _bRemoveTabs = value;
                if (!oldValue.Equals(_bRemoveTabs)) this.NotifyRuleChanged();
            }
        }

        public bool RemoveCRNL
        {
            get { return _bRemoveCRNL; }
            set
            {
                var oldValue = _bRemoveCRNL;
                _bRemoveCRNL = value;
                if (!oldValue.Equals(_bRemoveCRNL)) this.NotifyRuleChanged();
            }
        }

        public bool RemoveOther
        {
            get { return _bRemoveOther; }
            set
            {
                var oldValue = _bRemoveOther;
                _bRemoveOther = value;
                if (!oldValue.Equals(_bRemoveOther)) this.NotifyRuleChanged();
            }
        }

        public string TrimCharacters
        {
            get { return _strTrim; }
            set
            {
                var oldValue = _strTrim;
                _strTrim = value;
                // object.Equals avoids a NullReferenceException when the old or new trim string is
                // null, and counts two nulls as unchanged.
                if (!object.Equals(oldValue, _strTrim)) this.NotifyRuleChanged();
            }
        }

        public bool TrimFront
        {
            get { return _bTrimFront; }
            set
            {
                var oldValue = _bTrimFront;
                _bTrimFront = value;
                if (!oldValue.Equals(_bTrimFront)) this.NotifyRuleChanged();
            }
        }

        public bool TrimEnd
        {
            get { return _bTrimEnd; }
            set
            {
                var oldValue = _bTrimEnd;
                _bTrimEnd = value;
                if (!oldValue.Equals(_bTrimEnd)) this.NotifyRuleChanged();
            }
        }

        public TrimCentre CentreAction
        {
            get { return _teAction; }
            set
            {
                var oldValue = _teAction;
                _teAction = value;
                // The new action is stored before the comparison, so choosing the current one
                // again raises no notification.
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
                if (!object.Equals(oldValue, _strCollapseTo)) this.NotifyRuleChanged();
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Builds a new Processor_SpaceRemove and passes it this rule.
            return new Processor_SpaceRemove(this);
        }

        #endregion Processor
    }
}
