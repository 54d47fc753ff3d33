/*
 * Pads the source to a minimum length with a single padding character, at the front or the end.
 */
using System;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_TextPad : Processor_Base
    {
        private readonly Rule_TextPad.PadAction _padAction;
        private readonly char _cPad;
        private readonly int _nMinLength;

        public Processor_TextPad(Rule_TextPad rbBuild)
            : base(rbBuild)
        {
            _padAction = rbBuild.Action;
            // Only a one-character PaddingChar can be used. Anything else becomes char.MinValue,
            // which ProcessString treats as no padding.
            _cPad = rbBuild.PaddingChar.Length == 1 ? rbBuild.PaddingChar[0] : char.MinValue;
            _nMinLength = rbBuild.MinLength;
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            if (_cPad == char.MinValue || _nMinLength == 0)
                return strSource;

            string strReturn;

            // PadLeft and PadRight add nothing to strings already at least MinLength long. For
            // example, '42' with MinLength 5 and '0' at Front gives '00042'. Unknown actions pad
            // the front.
            switch (_padAction)
            {
                case Rule_TextPad.PadAction.Front:
                    strReturn = strSource.PadLeft(_nMinLength, _cPad);
                    break;
                case Rule_TextPad.PadAction.End:
                    strReturn = strSource.PadRight(_nMinLength, _cPad);
                    break;
                default:
                    strReturn = strSource.PadLeft(_nMinLength, _cPad);
                    break;
            }

            return strReturn;
        }
    }
}
