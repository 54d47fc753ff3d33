//********************************
// Class: Rule_HTMLEncode
// An object for the encode/decode rule, extending the base rule object, and keeping the serializable rule parameters.
//
//********************************

using System.Xml.Serialization;
using System;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Holds the settings for the encode/decode rule: the scheme (HTML or URL) and the direction
    /// flag. Encode defaults to true and Encoding to HTML, its first enum member. Each setter
    /// notifies only on a real change.
    /// </summary>
    public class Rule_HTMLEncode : Rule_Base
    {
        public enum EncodingType
        {
            HTML,
            URL
        }

        private EncodingType _encodingType;
        private bool _bEncode = true;

        public Rule_HTMLEncode()
        {
        }

        #region Properties

        // For controls to display
        public override string TypeName
        {
            get
            {
                return "Encode Text";
            }
        }

        public EncodingType Encoding
        {
            get { return _encodingType; }
            set
            {
                var oldValue = _encodingType;
                _encodingType = value;
                // The value is assigned first and then compared with the saved one, so setting the
                // same encoding again raises no NotifyRuleChanged.
                if (!oldValue.Equals(_encodingType)) this.NotifyRuleChanged();
            }
        }

        public bool Encode
        {
            get { return _bEncode; }
            set
            {
                var oldValue = _bEncode;
                _bEncode = value;
                // Both properties are plain serialized values with no range to check, so any enum
                // value or flag is accepted as given.
                if (!oldValue.Equals(_bEncode)) this.NotifyRuleChanged();
            }
        }

        #endregion Properties

        #region Processor

        protected override Processor_Base CreateProcessor()
        {
            // Returns a fresh Processor_HTMLEncode bound to this rule on each call.
            return new Processor_HTMLEncode(this);
        }

        #endregion Processor

    }
}
