/*
 * Encodes or decodes a string for HTML or for URLs, as the rule sets. Initialize chooses a single
 * string function once at construction, and ProcessString only applies it. Any encoding type
 * without its own case keeps the identity function, so the text passes through unchanged.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Common;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;
using URLHelper = WelmeLio.Core.WEB.Markup.HTML.Common.URLHelper;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_HTMLEncode : Processor_Base
    {
        #region Constructor

        public Processor_HTMLEncode(Rule_HTMLEncode rbBuild) : base(rbBuild)
        {
            _encodingType = rbBuild.Encoding;
            _bEncode = rbBuild.Encode;

            Initialize();
        }

        #endregion


        #region Method - overrides

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            return _funcEncode(strSource);
        }

        #endregion

        #region Method - private

        private void Initialize()
        {
            // The identity function is the fallback, so ProcessString never calls a null delegate.
            _funcEncode = value => value;

            switch (_encodingType)
            {
                case Rule_HTMLEncode.EncodingType.HTML:
                    if (_bEncode)
                    {
                        _funcEncode = HTMLText.HtmlEncode;
                    }
                    else
                    {
                        // The decoder is made once, and its Decode method is bound to the
                        // delegate, so every call reuses the same instance.
                        _textDecoder = new HTMLTextDecoder();
                        _funcEncode = _textDecoder.Decode;
                    }
                    break;

                case Rule_HTMLEncode.EncodingType.URL:
                    if (_bEncode)
                    {
                        _funcEncode = URLHelper.UrlEncode;
                    }
                    else
                    {
                        _funcEncode = URLHelper.UrlDecode;
                    }
                    break;

            }
        }

        #endregion

        #region Fields

        private readonly Rule_HTMLEncode.EncodingType _encodingType;
        private readonly bool _bEncode;
        private HTMLTextDecoder _textDecoder;

        /// <summary>
        /// The single function applied by ProcessString, chosen in Initialize.
        /// </summary>
        private Func<string, string> _funcEncode;

        #endregion
    }
}
