/*
 * Describes a removal step by an anchor mode plus an offset and a length, defaulting to
 * RemoveFromFront with both numbers zero. TypeName carries XmlIgnore, which keeps the display name
 * out of XML serialization. Each setter compares before storing and calls NotifyRuleChanged only
 * on a change. CreateProcessor builds a Processor_TextRemove around this rule.
 */
namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    using System;
    using System.Xml.Serialization;
    using WelmeLio.Core.Text.Extensions;
    using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

    /////////////////////////////////////////////////////

    /// <summary>Cuts out a selected piece of text</summary>
    public class Rule_TextRemove
        : Rule_Base
    {
        /////////////////////////////////////////////////////

        public enum TextAnchor
        {
            KeepTruncate,
            KeepSectionFront,
            KeepSectionEnd,
            RemoveFromFront,
            RemoveFromEnd
        }

        /////////////////////////////////////////////////////

        private TextAnchor _taApplyTo = TextAnchor.RemoveFromFront;
        /// <summary>
        /// Offset and Length accept any int, including negatives, without validation here.
        /// </summary>
        private int _nOffset = 0;
        private int _nLength = 0;

        /////////////////////////////////////////////////////

        [XmlIgnore]
        public override string TypeName
        {
            get { return "Remove Text"; }
        }

        /////////////////////////////////////////////////////

        public TextAnchor ApplyTo
        {
            get { return _taApplyTo; }
            set
            {
                // Assigning the current value raises no change notification because of this
                // comparison.
                if (!_taApplyTo.Equals(value))
                {
                    _taApplyTo = value;
                    NotifyRuleChanged();
                }
            }
        }

        /////////////////////////////////////////////////////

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

        /////////////////////////////////////////////////////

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
            // The processor is created from this rule's current settings.
            return new Processor_TextRemove(this);
        }
    }
}
