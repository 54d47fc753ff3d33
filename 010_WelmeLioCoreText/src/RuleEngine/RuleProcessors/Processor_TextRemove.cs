/*
 * Keeps or removes one section of a string chosen by the rule's anchor, offset and length. The
 * offset and length are clamped to the string so that Substring and Remove stay in bounds.
 */
using System;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Common;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Keeps or removes a section of the string
    /// </summary>
    public class Processor_TextRemove : Processor_Base
    {
        private readonly Rule_Base.TextAnchor _taApplyTo;
        private readonly int _nOffset;
        private readonly int _nLength;

        /// <summary> Create new processor giving the rule </summary>
        public Processor_TextRemove(Rule_TextRemove rbBuild)
            : base(rbBuild)
        {
            _taApplyTo = rbBuild.ApplyTo;
            _nOffset = rbBuild.Offset;
            _nLength = rbBuild.Length;
        }
        /// <summary> Apply the removal rule </summary>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strResult = string.Empty;

            int nStart, nLength;
            switch (_taApplyTo)
            {
                // Keeps the first _nLength characters; the offset is not used.
                case Rule_Base.TextAnchor.KeepTruncate:
                    nLength = Math.Min(strSource.Length, _nLength);
                    strResult = strSource.Substring(0, nLength);
                    break;
                case Rule_Base.TextAnchor.KeepSection:
                    // Example: "abcdef" with offset 2 and length 3 keeps "cde"; an offset past the
                    // end gives an empty result.
                    nStart = Math.Min(_nOffset, strSource.Length);
                    nStart = Math.Max(nStart, 0);
                    nLength = Math.Min(_nLength, strSource.Length - nStart);
                    nLength = Math.Max(nLength, 0);
                    strResult = strSource.Substring(nStart, nLength);
                    break;
                case Rule_Base.TextAnchor.RemoveFromFront:
                    nStart = Math.Min(_nOffset, strSource.Length);
                    nStart = Math.Max(nStart, 0);
                    nLength = Math.Min(_nLength, strSource.Length - nStart);
                    nLength = Math.Max(nLength, 0);
                    // Removes the same clamped section that KeepSection would keep: "abcdef" with
                    // offset 2 and length 3 gives "abf".
                    strResult = strSource.Remove(nStart, nLength);
                    break;
                case Rule_Base.TextAnchor.RemoveFromEnd:
                    nStart = Math.Min(_nOffset, strSource.Length);
                    nStart = Math.Max(nStart, 0);
                    nLength = Math.Min(_nLength, strSource.Length - nStart);
                    nLength = Math.Max(nLength, 0);
                    // The offset counts from the end: "abcdef" with offset 1 and length 2 removes
                    // from index 3 and gives "abcf".
                    strResult = strSource.Remove(strSource.Length - nStart - nLength, nLength);
                    break;
            }

            // An anchor not handled above returns an empty string.
            return strResult;
        }
    }
}
