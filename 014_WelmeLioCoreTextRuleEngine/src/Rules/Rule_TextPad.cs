/*
 * Holds the settings for padding text: which end to pad, a minimum length and the pad string,
 * defaulting to Front, 0 and a single space. Setters notify only on a real change. CreateProcessor
 * hands this rule to a new Processor_TextPad.
 */
namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    using System;
    using System.Xml.Serialization;
    using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

    /////////////////////////////////////////////////////
    /// <summary>Pads a piece of text using a given seperator</summary>
    public class Rule_TextPad
        : Rule_Base
    {
        /////////////////////////////////////////////////////

        public enum PadAction
        {
            Front,
            End
        }

        /////////////////////////////////////////////////////

        private PadAction _padAction;
        /// <summary>
        /// Zero is the default, and negative values are accepted without any check.
        /// </summary>
        private int _nMinLength = 0;
        private string _strPad = " ";

        /////////////////////////////////////////////////////

        public override string TypeName
        {
            // Display name copied into the processor's Name when one is created.
            get { return "Pad Text"; }
        }

        public PadAction Action
        {
            get { return _padAction; }
            set
            {
                if (!_padAction.Equals(value))
                {
                    _padAction = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Despite the name, this holds a string, and nothing here limits it to one character or
        /// rejects null or empty values.
        /// </summary>
        public string PaddingChar
        {
            get { return _strPad; }
            set
            {
                // Two-argument string.Equals is ordinal and tolerates null, so assigning null over
                // null raises no notification.
                if (!string.Equals(_strPad, value))
                {
                    _strPad = value;
                    NotifyRuleChanged();
                }
            }
        }

        public int MinLength
        {
            get { return _nMinLength; }
            set
            {
                if (!_nMinLength.Equals(value))
                {
                    _nMinLength = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

        protected override Processor_Base CreateProcessor()
        {
            return new Processor_TextPad(this);
        }
    }
}
