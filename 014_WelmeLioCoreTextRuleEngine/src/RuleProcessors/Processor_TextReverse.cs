/*
 * Reverses the whole source, or a section measured from the front or the end. It reverses a char
 * array in place and builds a new string from it.
 */
using System;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Reverses string order - can be noted that it does not effect any diacritical marks within the string (i.e. marks are kept above or below records, but reversed position)
    /// </summary>
    public class Processor_TextReverse : Processor_Base
    {
        private readonly Rule_TextReverse.ReverseAction _reverseAction;

        private readonly int _nOffset;
        private readonly int _nLength;

        public Processor_TextReverse(Rule_TextReverse rbBuild)
            :base(rbBuild)
        {
            _reverseAction = rbBuild.Action;
            _nOffset = rbBuild.Offset;
            _nLength = rbBuild.Length;
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strReturn = string.Empty;
            int intStart;
            int intLength;

            switch (_reverseAction)
            {
                case Rule_TextReverse.ReverseAction.All:
                    intStart = 0;
                    intLength = strSource.Length;
                    break;
                case Rule_TextReverse.ReverseAction.Front:
                    // Front: Offset and Length are taken as given. For example, 'abcdefgh' with
                    // Offset 2 and Length 3 gives 'abedcfgh'.
                    intStart = _nOffset;
                    intLength = _nLength;
                    break;
                case Rule_TextReverse.ReverseAction.End:
                    // End: Offset counts back from the end, so 'abcdefgh' with Offset 1 and Length
                    // 3 starts at index 4 and gives 'abcdgfeh'.
                    intStart = strSource.Length - _nOffset - _nLength;
                    intLength = _nLength;
                    break;
                default:
                    intStart = 0;
                    intLength = strSource.Length;
                    break;
            }

            // Clamping keeps the range inside the string. A start past the end or a negative
            // length shrinks the section to nothing, and the source comes back unchanged.
            intStart = Math.Min(intStart, strSource.Length);
            intStart = Math.Max(intStart, 0);
            intLength = Math.Min(intLength, strSource.Length - intStart);
            intLength = Math.Max(intLength, 0);
            // A section of zero or one character reads the same reversed, so the source is
            // returned as it is.
            if (intLength > 1)
            {
                char[] achReverse = strSource.ToCharArray();
                Array.Reverse(achReverse, intStart, intLength);
                strReturn = new string(achReverse);
            }
            else
            {
                strReturn = strSource;
            }

            return strReturn;
        }
    }
}
