/*
 * Decides whether and how a CSV cell is wrapped in quote strings, and converts CSVQuoteMode to and
 * from text, booleans and JSON. The static constructor registers JSON writer and reader callbacks
 * for the enum. Writing first asks ShouldSurround and then emits open quote, content and close
 * quote. Both parsing paths fall back to AsNeeded when the input is not understood.
 */
using WelmeLio.Core.Text.SerialObject.SerialJSON;
using WelmeLio.Core.TextTable.Shared;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using JSONNode = WelmeLio.Core.Text.SerialObject.SerialJSON.Interface.IJSONIterator;
using JSONWriter = WelmeLio.Core.Text.SerialObject.SerialJSON.Interface.IJSONWriter;

namespace WelmeLio.Core.TextTable.Helper
{
  public static class CSVQuoteModeHelper
  {
    /// <summary>
    /// Because the class declares an explicit static constructor, any first use of its static
    /// members, such as Register, runs this registration exactly once.
    /// </summary>
    static CSVQuoteModeHelper()
    {
      JSON.CustomTypes.Add(typeof(CSVQuoteMode), WriteQuoteMode, ReadQuoteMode);
    }

    /// <summary>
    /// Intentionally empty: calling it only forces the static constructor to register the JSON
    /// handlers before JSON reads or writes a CSVQuoteMode.
    /// </summary>
    public static void Register()
    {
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool ShouldSurround(CSVQuoteMode quoteMode, bool needsSurround, bool hasContent)
    {
      switch (quoteMode)
      {
        case CSVQuoteMode.Never:
          return false;
        case CSVQuoteMode.Always:
          // Always quotes even an empty cell, so a null cell is written as fieldOpen followed by
          // fieldClose, e.g. "" with double quotes.
          return true;
        case CSVQuoteMode.AlwaysNonEmpty:
          return hasContent;
        default: // AsNeeded
          // AsNeeded quotes only when the caller reports a need and there is text; an empty cell
          // therefore writes nothing.
          return needsSurround && hasContent;
      }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteQuoted(TextWriter writer, string fieldOpen, string fieldClose, string cell, bool needsSurround, CSVQuoteMode quoteMode)
    {
      bool hasContent = !string.IsNullOrEmpty(cell);

      bool shouldQuote = ShouldSurround(quoteMode, needsSurround, hasContent);

      // Short-circuit: an empty cell without quotes writes nothing at all
      if (!hasContent && !shouldQuote)
      {
        return;
      }

      if (shouldQuote)
      {
        writer.Write(fieldOpen);
      }

      if (hasContent)
      {
        writer.Write(cell);
      }

      if (shouldQuote)
      {
        writer.Write(fieldClose);
      }
    }

    public static void AppendQuoted(StringBuilder builder, string fieldOpen, string fieldClose, string cell, bool needsSurround, CSVQuoteMode quoteMode)
    {
      bool hasContent = !string.IsNullOrEmpty(cell);

      bool shouldQuote = ShouldSurround(quoteMode, needsSurround, hasContent);

      // Short-circuit: an empty cell without quotes writes nothing at all
      if (!hasContent && !shouldQuote)
      {
        return;
      }

      if (shouldQuote)
      {
        builder.Append(fieldOpen);
      }

      if (hasContent)
      {
        builder.Append(cell);
      }

      if (shouldQuote)
      {
        builder.Append(fieldClose);
      }
    }

    public static CSVQuoteMode FromStored(object value)
    {
      if (value is CSVQuoteMode modeValue)
      {
        return modeValue;
      }

      if (value is bool boolValue)
      {
        // Booleans map true to Always and false to AsNeeded, matching TryParse's handling of the
        // strings "True" and "False".
        return boolValue ? CSVQuoteMode.Always : CSVQuoteMode.AsNeeded;
      }

      if (value is string textValue && TryParse(textValue, out var parsedMode))
      {
        return parsedMode;
      }

      // Null, unparsable strings and any other type all fall back to AsNeeded.
      return CSVQuoteMode.AsNeeded;
    }

    public static bool TryParse(string text, out CSVQuoteMode mode)
    {
      mode = CSVQuoteMode.AsNeeded;

      if (string.IsNullOrEmpty(text))
      {
        return false;
      }

      if (string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase))
      {
        mode = CSVQuoteMode.Always;
        return true;
      }

      if (string.Equals(text, bool.FalseString, StringComparison.OrdinalIgnoreCase))
      {
        mode = CSVQuoteMode.AsNeeded;
        return true;
      }

      // Enum names match case-insensitively, so "alwaysnonempty" parses; Enum.TryParse also
      // accepts numeric strings.
      return Enum.TryParse(text, true, out mode);
    }

    private static void WriteQuoteMode(JSONWriter writer, object data)
    {
      writer.WriteText(data.ToString(), false);
    }

    private static object ReadQuoteMode(JSONNode iterator)
    {
      // Unreadable JSON text becomes AsNeeded instead of failing deserialization.
      if (!TryParse(iterator.Node.Value, out var quoteMode))
      {
        quoteMode = CSVQuoteMode.AsNeeded;
      }

      return quoteMode;
    }
  }
}
