/*
 * Moves characters between a scan buffer and a second builder: tokens use these helpers to cut
 * their matched symbol off the end of the buffer into a token builder, and callers append a
 * held-back builder to their output.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Extensions
{
    public static class StringBuilderExtensions
    {
        #region Methods

        public static void BufferTrim(this StringBuilder stringBuilder, int intLength)
        {
            stringBuilder.Length -= Math.Min(stringBuilder.Length, intLength);
        }

        /// <summary>
        /// Scans backwards while predMatch holds and moves that trailing run, in order, to
        /// overFlow; returns where the run began, or -1 when every character matched, e.g. "ab  "
        /// with a whitespace test moves two spaces, leaves "ab" and returns 2.
        /// </summary>
        public static int BufferTrim(this StringBuilder stringBuilder, Predicate<char> predMatch, StringBuilder overFlow)
        {
            var intIndex = stringBuilder.Length - 1;
            for (; intIndex >= 0; intIndex--)
            {
                if (!predMatch(stringBuilder[intIndex]))
                {
                    intIndex++;
                    break;
                }
            }
            stringBuilder.TransferEnd(intIndex, overFlow);
            return intIndex;
        }

        /// <summary>
        /// A negative position is raised to zero, so the whole buffer moves.
        /// </summary>
        public static int TransferEnd(this StringBuilder stringBuilder, int position, StringBuilder overFlow)
        {
            position = Math.Max(0, position);
            var intIndex = position;
            for (; intIndex < stringBuilder.Length; intIndex++)
            {
                overFlow.Append(stringBuilder[intIndex]);
            }
            stringBuilder.Length = position;
            return intIndex;
        }

        public static int BufferAppend(this StringBuilder stringBuilder, StringBuilder overFlow)
        {
            var intIndex = 0;
            for (; intIndex < overFlow.Length; intIndex++)
            {
                stringBuilder.Append(overFlow[intIndex]);
            }
            return intIndex;
        }
        #endregion
    }
}
