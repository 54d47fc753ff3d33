/*
 * Holds the settings for an extraction step named Extract Text: a truncate mode, a maximum length
 * and an ellipsis flag, defaulting to Leave, 250 and true. Each setter calls NotifyRuleChanged
 * only when the new value differs from the stored one. CreateProcessor builds a
 * Processor_HTMLExtract from this rule.
 */
namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    using System;
    using System.Xml.Serialization;
    using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

    /////////////////////////////////////////////////////
    /// <summary>Truncates text to a desired length</summary>
    public class Rule_HTMLExtract
        : Rule_Base
    {
        /////////////////////////////////////////////////////

        public enum TruncateAction
        {
            TruncateChar,
            TruncateWord,
            Leave
        }

        /////////////////////////////////////////////////////

        private TruncateAction _truncateAction = TruncateAction.Leave;
        /// <summary>
        /// MaxLength has no range check, so zero or negative values are stored as given.
        /// </summary>
        private int _nMaxLength = 250;
        private bool _bAddEllipsis = true;

        /////////////////////////////////////////////////////

        public override string TypeName
        {
            // Fixed display name that Processor_Base copies into the processor's Name.
            get { return "Extract Text"; }
        }

        /////////////////////////////////////////////////////

        public TruncateAction Action
        {
            get { return _truncateAction; }
            set
            {
                // Comparing first keeps a reassignment of the same value from firing a change
                // notification; the other setters follow the same rule.
                if (!_truncateAction.Equals(value))
                {
                    _truncateAction = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public int MaxLength
        {
            get { return _nMaxLength; }
            set
            {
                if (!_nMaxLength.Equals(value))
                {
                    _nMaxLength = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        public bool AddEllipsis
        {
            get { return _bAddEllipsis; }
            set
            {
                if (!_bAddEllipsis.Equals(value))
                {
                    _bAddEllipsis = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        protected override Processor_Base CreateProcessor()
        {
            // The new processor receives this rule instance at construction.
            return new Processor_HTMLExtract(this);
        }
    }
}
