/*
 * Holds the three characters that drive separator parsing, with '\0' meaning not set, plus factory
 * presets and helpers that convert between characters and the names used for them. The CSV, PSV
 * and TSV presets wrap fields in double quotes. CreateTAB sets only the separator, so
 * CellParserSeparator.CreateParser picks the simple parser for it.
 */
using System;
using System.Globalization;

namespace WelmeLio.Core.Text.TabularParser
{
  public class TokenSet
  {
    public char FieldOpen;
    public char FieldClose;
    public char FieldSeparate;

    public TokenSet()
    {
    }

    public TokenSet(TokenSet tsCopy)
    {
      UpdateFromCopy(tsCopy);
    }

    public string FieldOpenString
    {
      get { return CharToString(FieldOpen); }
    }

    public string FieldCloseString
    {
      get { return CharToString(FieldClose); }
    }

    public string FieldSeparateString
    {
      get { return CharToString(FieldSeparate); }
    }

    public static TokenSet CreateCSV()
    {
      return new TokenSet {FieldOpen = '"', FieldClose = '"', FieldSeparate = ','};
    }

    public static TokenSet CreatePSV()
    {
      return new TokenSet {FieldOpen = '"', FieldClose = '"', FieldSeparate = '|'};
    }

    public static TokenSet CreateTSV()
    {
      return new TokenSet {FieldOpen = '"', FieldClose = '"', FieldSeparate = '\t'};
    }

    public static TokenSet CreateTAB()
    {
      return new TokenSet {FieldSeparate = '\t'};
    }

    public static char StringToChar(string strValue)
    {
      if (string.IsNullOrEmpty(strValue))
      {
        return '\0';
      }

      return strValue[0];
    }

    public static string CharToString(char cValue)
    {
      if (cValue == '\0')
      {
        return string.Empty;
      }

      return cValue.ToString(CultureInfo.InvariantCulture);
    }

    public static char DecodeChar(string strValue)
    {
      if (string.IsNullOrEmpty(strValue))
      {
        return '\0';
      }

      // Names are matched after trimming and lower-casing, so "Tab", " TAB " and the two
      // characters backslash-t all give a tab, and EncodeChar's CR, NL, Tab and Spc decode back.
      // Any other text returns its first character, taken from the untrimmed string.
      switch (strValue.Trim().ToLower())
      {
        case "cr":
          return '\r';

        case "nl":
          return '\n';

        case "\\t":
        case "tab":
          return '\t';

        case "spc":
          return ' ';
      }

      return strValue[0];
    }

    public static string EncodeChar(char cValue)
    {
      if (cValue == '\0')
      {
        return string.Empty;
      }

      switch (cValue)
      {
        case '\r':
          return "CR";

        case '\n':
          return "NL";

        case '\t':
          return "Tab";

        case ' ':
          return "Spc";
      }

      return cValue.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A token set is usable only when it exists and has a separator; open and close may be '\0'.
    /// </summary>
    public static bool IsMinimum(TokenSet taCheck)
    {
      if (taCheck == null)
      {
        return false;
      }
      if (taCheck.FieldSeparate == '\0')
      {
        // No separator.
        return false;
      }

      return true;
    }

    public void Clear()
    {
      FieldOpen = '\0';
      FieldClose = '\0';
      FieldSeparate = '\0';
    }

    /// <summary>
    /// A null source leaves every field as it was, which for the copy constructor means all '\0'.
    /// </summary>
    private void UpdateFromCopy(TokenSet taCopy)
    {
      if (taCopy == null)
      {
        return;
      }
      FieldOpen = taCopy.FieldOpen;
      FieldClose = taCopy.FieldClose;
      FieldSeparate = taCopy.FieldSeparate;
    }
  }
}
