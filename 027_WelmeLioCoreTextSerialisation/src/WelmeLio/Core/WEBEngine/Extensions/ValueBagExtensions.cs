/*
 * Converts between a string-keyed value bag and delimited text of key/value pairs.
 * AddCompiledString splits the source into fields, stores each pair that has a value separator and
 * returns how many it stored. CompileToCompiledString appends pairs to a caller's builder, and
 * ToCompiledString wraps it without cleaning.
 */
using System;
using System.Linq;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;

namespace WelmeLio.Core.WEBEngine.Extensions
{
  public static class ValueBagExtensions
  {
    public static int AddCompiledString(this IValueBag<string, string> valueBag, string strSource, char cFieldSeparator, char cValueSeparator, Func<string, string> funcDecode)
    {

      int iPairs = 0, iValueSeparator;

      string strPart, strKey, strValue;
      foreach (string strPair in strSource.Split(cFieldSeparator))
      {
        strPart = strPair.Trim();
        // Only the first separator splits, so "a=b=c" gives key "a" and value "b=c"; parts without
        // one are skipped and not counted.
        iValueSeparator = strPart.IndexOf(cValueSeparator);
        if (iValueSeparator >= 0)
        {
          strKey = strPart.Substring(0, iValueSeparator);
          strValue = strPart.Substring(iValueSeparator + 1);
          if (funcDecode != null)
            strValue = funcDecode(strValue);
          valueBag[strKey] = strValue;
          iPairs += 1;
        }
      }

      return iPairs;

    } // end function

    public static string ToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator)
    {

      StringBuilder sb = new StringBuilder();

      CompileToCompiledString(valueBag, cFieldSeparator, cValueSeparator, null, sb);

      return sb.ToString();

    } // end function

    public static void CompileToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator, Func<string, string> funcClean, StringBuilder sbTarget)
    {
      string strValue;
      foreach (var kvp in valueBag)
      {
        // Checks the builder's length, not the pair position, so text already in sbTarget gets a
        // separator before the first pair.
        if (sbTarget.Length > 0)
          sbTarget.Append(cFieldSeparator);
        sbTarget.Append(kvp.Key);
        strValue = kvp.Value;
        // A null or empty value writes the bare key, so "x" with "" gives "x".
        if (!string.IsNullOrEmpty(strValue))
        {
          if (funcClean != null)
            strValue = funcClean(strValue);
          sbTarget.Append(cValueSeparator);
          sbTarget.Append(strValue);
        }
      }
    }



  }
}
