/*
 * Helpers that split the tail of a StringBuilder off into a second builder, which is how the
 * tokens separate a match from the text before it.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.TokenParser.Extensions
{
  public static class StringBuilderExtensions
  {
    public static void BufferTrim(this StringBuilder stringBuilder, int intLength)
    {
      stringBuilder.Length -= Math.Min(stringBuilder.Length, intLength);
    }

    /// <summary>
    /// Moves the trailing run of chars that match predMatch to overFlow, keeping their order, and
    /// returns where the run starts: "ab  " with IsWhiteSpace moves the two spaces and returns 2.
    /// If every char matches, all of them are moved but -1 is returned.
    /// </summary>
    public static int BufferTrim(this StringBuilder stringBuilder, Predicate<char> predMatch, StringBuilder overFlow)
    {
      int nCurIndex = stringBuilder.Length - 1;

      for ( ; nCurIndex >= 0; nCurIndex--)
      {
        if (predMatch(stringBuilder[nCurIndex]) == false)
        {
          nCurIndex++;
          break;
        }
      }

      stringBuilder.TransferEnd(nCurIndex, overFlow);
      return nCurIndex;
    }

    public static int TransferEnd(this StringBuilder stringBuilder, int position, StringBuilder overFlow)
    {
      // A negative position is clamped to 0.
      position = Math.Max(0, position);

      int nIter = position;
      for ( ; nIter < stringBuilder.Length; nIter++)
      {
        overFlow.Append(stringBuilder[nIter]);
      }

      stringBuilder.Length = position;
      return nIter;
    }

    public static int BufferAppend(this StringBuilder stringBuilder, StringBuilder overFlow)
    {
      int nIter = 0;
      for (; nIter < overFlow.Length; nIter++)
      {
        stringBuilder.Append(overFlow[nIter]);
      }

      return nIter;
    }
  }
}
