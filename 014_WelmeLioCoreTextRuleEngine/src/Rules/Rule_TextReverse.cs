/*
 * Holds the settings for reversing text: a mode of All, Front or End plus an offset and a length,
 * defaulting to All with both numbers zero. Setters raise NotifyRuleChanged only when a value
 * changes. CreateProcessor builds a Processor_TextReverse from this rule.
 */
namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    using System;
    using System.Xml.Serialization;
    using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

    /////////////////////////////////////////////////////
    /// <summary>Reverses a piece of text</summary>
    public class Rule_TextReverse
        : Rule_Base
    {
        /////////////////////////////////////////////////////

        public enum ReverseAction
        {
            All,
            Front,
            End
        }

        /////////////////////////////////////////////////////

        private ReverseAction _reverseAction;
        /// <summary>
        /// Offset and Length are stored without validation, so negative values pass through.
        /// </summary>
        private int _nOffset = 0;
        private int _nLength = 0;

        /////////////////////////////////////////////////////

        public override string TypeName
        {
            // Display name copied into the processor's Name when one is created.
            get { return "Reverse Text"; }
        }

        public ReverseAction Action
        {
            get { return _reverseAction; }
            set
            {
                // The equality check stops a redundant notification when the same mode is
                // reassigned.
                if (!_reverseAction.Equals(value))
                {
                    _reverseAction = value;
                    NotifyRuleChanged();
                }
            }
        }

        public int Offset
        {
            get { return _nOffset; }
            set
            {
                if (!_nOffset.Equals(value))
                {
                    _nOffset = value;
                    NotifyRuleChanged();
                }
            }
        }

        public int Length
        {
            get { return _nLength; }
            set
            {
                if (!_nLength.Equals(value))
                {
                    _nLength = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        protected override Processor_Base CreateProcessor()
        {
            // The new processor receives this rule instance.
            return new Processor_TextReverse(this);
        }
    }
}
