/*
 * Keeps or removes a section of the source chosen by the rule's anchor, offset and length. Start
 * and length are clamped to the string, so out-of-range settings shrink the section. The source is
 * only read, and the result is a new string.
 */
using System;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_TextRemove : Processor_Base
    {
        private readonly Rule_TextRemove.TextAnchor _taApplyTo;
        private readonly int _nOffset;
        private readonly int _nLength;

        public Processor_TextRemove(Rule_TextRemove rbBuild)
            : base(rbBuild)
        {
            _taApplyTo = rbBuild.ApplyTo;
            _nOffset = rbBuild.Offset;
            _nLength = rbBuild.Length;
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // Stays empty for any anchor the switch does not list.
            string strReturn = string.Empty;
            int intStart;
            int intLength;

            //Whatever we end up doing, do not change the value of the source string. We need it otherwise for other rules.
            switch (_taApplyTo)
            {
                case Rule_TextRemove.TextAnchor.KeepTruncate:
                    // Keeps the first Length characters, or the whole string if it is shorter.
                    intLength = Math.Min(strSource.Length, _nLength);
                    strReturn = strSource.Substring(0, intLength);
                    break;
                case Rule_TextRemove.TextAnchor.KeepSectionFront:
                    // Example for 'abcdefgh' with Offset 2 and Length 3: keeps 'cde'.
                    intStart = Math.Min(_nOffset, strSource.Length);
                    intStart = Math.Max(intStart, 0);
                    intLength = Math.Min(_nLength, strSource.Length - intStart);
                    intLength = Math.Max(intLength, 0);
                    strReturn = strSource.Substring(intStart, intLength);
                    break;
                case Rule_TextRemove.TextAnchor.KeepSectionEnd:
                    // Offset counts back from the end: 'abcdefgh' with Offset 1 and Length 3 gives
                    // start 4 and keeps 'efg'.
                    intStart = Math.Min(strSource.Length - _nOffset - _nLength, strSource.Length);
                    intStart = Math.Max(intStart, 0);
                    intLength = Math.Min(_nLength, strSource.Length - Math.Max(_nOffset, 0) - intStart);
                    intLength = Math.Max(intLength, 0);
                    strReturn = strSource.Substring(intStart, intLength);
                    break;
                case Rule_TextRemove.TextAnchor.RemoveFromFront:
                    // Same clamping as KeepSectionFront but removes the section: 'abcdefgh' with
                    // Offset 2 and Length 3 gives 'abfgh'.
                    intStart = Math.Min(_nOffset, strSource.Length);
                    intStart = Math.Max(intStart, 0);
                    intLength = Math.Min(_nLength, strSource.Length - intStart);
                    intLength = Math.Max(intLength, 0);
                    strReturn = strSource.Remove(intStart, intLength);
                    break;
                case Rule_TextRemove.TextAnchor.RemoveFromEnd:
                    // Offset and length are measured from the end. With Offset 2 and Length 3,
                    // Remove(3, 3) turns 'abcdefgh' into 'abcgh', keeping the last two characters.
                    intStart = Math.Min(_nOffset, strSource.Length);
                    intStart = Math.Max(intStart, 0);
                    intLength = Math.Min(_nLength, strSource.Length - intStart);
                    intLength = Math.Max(intLength, 0);
                    strReturn = strSource.Remove(strSource.Length - intStart - intLength, intLength);
                    break;
            }

            return strReturn;
        }
    }
}
