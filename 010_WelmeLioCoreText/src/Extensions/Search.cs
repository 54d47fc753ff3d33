using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Parsing.Splitter;
using WelmeLio.Core.Text.Parsing.Splitter.Interface;
using WelmeLio.Core.Text.Parsing.Splitter.Model;

namespace WelmeLio.Core.Text.Extensions
{
   /// <summary>
   /// String matching helpers: comparers, wildcard matching, building regex patterns, escaping,
   /// splitting and joining.
   /// </summary>
   public static class Search
   {
      #region Comparison

      /// <summary>
      /// Creates a string comparer based on the options passed in.
      /// </summary>
      /// <param name="cultureInfo">The culture information.</param>
      /// <param name="matchCase">if set to <c>true</c> [match case].</param>
      /// <param name="ignoreSymbols">if set to <c>true</c> [ignore symbols].</param>
      /// <returns></returns>
      public static StringComparer CreateStringComparer(this CultureInfo cultureInfo, bool matchCase, bool ignoreSymbols)
      {
         // Both flags can be combined, for example !matchCase with ignoreSymbols gives IgnoreCase
         // | IgnoreSymbols.
         CompareOptions co = CompareOptions.None;
         if (!matchCase)
         {
            co = co | CompareOptions.IgnoreCase;
         }
         if (ignoreSymbols)
         {
            co = co | CompareOptions.IgnoreSymbols;
         }
         return cultureInfo.CompareInfo.GetStringComparer(co);
      }

      /// <summary>
      /// Wildcard match, STAR matches zero or more WILDCARD_ANY and a QUESTION matches only one WILDCARD_ANY.
      /// </summary>
      /// <param name="strSource">The source.</param>
      /// <param name="strWildcard">The wildcard.</param>
      /// <param name="bIgnoreCase">if true, ignores case</param>
      /// <returns></returns>
      public static bool IsWildcardMatch(this string strSource, string strWildcard, bool bIgnoreCase)
      {
         // An empty wildcard matches only an empty source.
         if (String.IsNullOrEmpty(strWildcard))
            return String.IsNullOrEmpty(strSource);

         // An empty source matches only the pattern "*". A pattern such as "**" returns false
         // here.
         if (String.IsNullOrEmpty(strSource))
            return String.IsNullOrEmpty(strWildcard) || strWildcard == "*";

         int len = strSource.Length;
         int wlen = strWildcard.Length;
         int index = 0;
         int windex = 0;
         // pindex is the pattern index just after the last '*', or -1 if none has been seen. pgaps
         // counts pattern characters consumed since that star.
         int pindex = -1;
         int pgaps = 0;
         char wc;
         char ch;
         char pwc = '\0';

         // Case folding uses the current culture, so the result under bIgnoreCase can vary with
         // the thread culture.
         TextInfo tiLowerer = CultureInfo.CurrentCulture.TextInfo;
         while (index < len)
         {
            // When the pattern runs out but source remains, matching restarts just after the last
            // star.
            if (windex >= wlen)
            {
               if (pindex != -1)
               {
                  windex = pindex;
               }
               else
               {
                  break;
               }
            }
            wc = bIgnoreCase ? tiLowerer.ToLower(strWildcard[windex]) : strWildcard[windex];
            switch (wc)
            {
               case '*':
                  // A second star is accepted only if every pattern character since the previous
                  // star matched in sequence.
                  if (pindex != -1 && pgaps != windex - pindex)
                  {
                     return false;
                  }
                  pindex = windex + 1;
                  // A trailing star consumes the rest of the source at once.
                  if (pindex == wlen)
                  {
                     index = len;
                  }
                  pgaps = 0;
                  // A star consumes no source character, so this undoes the index++ at the bottom
                  // of the loop.
                  index--;
                  break;
               case '?':
                  pgaps++;
                  break;
               default:
                  ch = (bIgnoreCase ? tiLowerer.ToLower(strSource[index]) : strSource[index]);
                  if (wc == ch)
                  {
                     pgaps++;
                  }
                  else if (pgaps == 1 && pwc == ch)
                  {
                     windex--;
                  }
                  else if (pindex == -1)
                  {
                     return false;
                  }
                  else
                  {
                     // On a mismatch after a star, goes back to just after the star. The -1
                     // offsets the windex++ below.
                     windex = pindex - 1;
                     pgaps = 0;
                  }
                  break;
            }
            pwc = wc;
            index++;
            windex++;
         }
         // Stars left at the end of the pattern match the empty remainder.
         while (windex < wlen && strWildcard[windex] == '*')
         {
            windex++;
            pgaps++;
         }

         return (windex == wlen && index == len);
      }

      #endregion

      #region Wildcard and Regex

      /// <summary>
      /// Given phrase string, returns the regex for equals checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static Regex EqualsRegex(this string strExpression)
      {
         return new Regex(EqualsRegexString(strExpression),
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Given phrase string, returns the string for equals checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static string EqualsRegexString(this string strExpression)
      {
         // An empty expression gives a pattern that matches only empty input.
         if (String.IsNullOrEmpty(strExpression))
            return "^$";

         StringBuilder sb = new StringBuilder(strExpression.Length + 2);
         sb.Append('^');
            sb.Append(Regex.Escape(strExpression));
            sb.Append('$');
         return sb.ToString();
      }

      /// <summary>
      /// Given phrase string, returns the regex for begins with checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static Regex BeginsWithRegex(this string strExpression)
      {
         return new Regex(BeginsWithRegexString(strExpression),
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Given phrase string, returns the string for begins with checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static string BeginsWithRegexString(this string strExpression)
      {
         // An empty expression gives ".*", which matches everything.
         if (String.IsNullOrEmpty(strExpression))
            return ".*";

         StringBuilder sb = new StringBuilder(strExpression.Length + 3);
         sb.Append('^');
         sb.Append(Regex.Escape(strExpression));
         // The pattern is anchored only at the start, so any text may follow.
         sb.Append('.');
         sb.Append('*');
         return sb.ToString();
      }

      /// <summary>
      /// Given phrase string, returns the regex for ends with checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static Regex EndsWithRegex(this string strExpression)
      {
         return new Regex(EndsWithRegexString(strExpression),
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Given phrase string, returns the string for ends with checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static string EndsWithRegexString(this string strExpression)
      {
         if (String.IsNullOrEmpty(strExpression))
            return ".*";

         // Unlike BeginsWith, there is no leading anchor. Regex.Match searches anyway, so ".*"
         // only widens the matched span.
         StringBuilder sb = new StringBuilder(strExpression.Length + 3);
         sb.Append('.');
         sb.Append('*');
         sb.Append(Regex.Escape(strExpression));
         sb.Append('$');
      
         return sb.ToString();
      }

      /// <summary>
      /// Given phrase string, returns the regex for contains checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static Regex ContainsRegex(this string strExpression)
      {
         return new Regex(ContainsRegexString(strExpression),
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Given phrase string, returns the string for contains checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static string ContainsRegexString(this string strExpression)
      {
         if (String.IsNullOrEmpty(strExpression))
            return ".*";

         // Not anchored at either end. With Singleline, ".*" also spans newlines.
         StringBuilder sb = new StringBuilder(strExpression.Length + 3);
         sb.Append('.');
         sb.Append('*');
         sb.Append(Regex.Escape(strExpression));
         sb.Append('.');
         sb.Append('*');
         return sb.ToString();
      }

      /// <summary>
      /// Given wildcard string, returns the regex for wildcard checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <returns>regex</returns>
      public static Regex WildcardToRegex(this string strExpression)
      {
         return new Regex(WildCardToRegexString(strExpression),
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Given wildcard string, returns the string for wildcard checks on that string
      /// </summary>
      /// <param name="strWildcard">The string expression.</param>
      /// <returns>regex</returns>
      public static string WildCardToRegexString(this string strWildcard)
      {
         // Not anchored, so with Regex.IsMatch the pattern can match anywhere. For example
         // "a*.txt" gives "a.*\.txt".
         if (String.IsNullOrEmpty(strWildcard))
            return ".*";

         StringBuilder sb = new StringBuilder();
         char ch;
         int count = 0;
         while (count < strWildcard.Length)
         {
            ch = strWildcard[count++];
            switch (ch)
            {
               case '*':
                  sb.Append(".*");
                  break;
               case '?':
                  sb.Append('.');
                  break;
               case '$':
               case '(':
               case ')':
               case '+':
               case '.':
               case '[':
               case ']':
               case '^':
               case '{':
               case '}':
               case '|':
                  sb.Append('\\');
                  sb.Append(ch);
                  break;
               case '/':
               case '\\':
                  sb.Append(@"[/\\]"); // Slash and backslash are interchangeable, escaped as c#
                  break;
               default:
                  sb.Append(ch);
                  break;
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Given wildcard string, returns the regex for wildcard checks on that string
      /// </summary>
      /// <param name="strExpression">The string expression.</param>
      /// <param name="bOpenEnds">Makes it so the value doesn't have to be at the front or end.</param>
      /// <param name="bOpenSpaces">If spaces exist, edit them so we can see if the phrase exist somewhere in the file</param>
      /// <returns>regex</returns>
      public static Regex WildcardToRegex(this string strExpression, bool bOpenEnds, bool bOpenSpaces)
      {
         return new Regex(WildCardToRegexString(strExpression, bOpenEnds, bOpenSpaces),
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
      }

      /// <summary>
      /// Given wildcard string, returns the string for wildcard checks on that string
      /// </summary>
      /// <param name="strWildcard">The string expression.</param>
      /// <param name="bOpenEnds">Makes it so the value doesn't have to be at the front or end.</param>
      /// <param name="bOpenSpaces">If spaces exist, edit them so we can see if the phrase exist somewhere in the file</param>
      /// <returns>regex</returns>
      public static string WildCardToRegexString(this string strWildcard, bool bOpenEnds, bool bOpenSpaces)
      {
         // bOpenEnds applies to both the front and the end.
         return WildCardToRegexString(strWildcard, bOpenEnds, bOpenEnds, bOpenSpaces);
      }

      /// <summary>
      /// Wildcards to regex string.
      /// </summary>
      /// <param name="strWildcard">The string wildcard.</param>
      /// <param name="bOpenFront">if set to <c>true</c> [b open front].</param>
      /// <param name="bOpenEnd">if set to <c>true</c> [b open end].</param>
      /// <param name="bOpenSpaces">if set to <c>true</c> [b open spaces].</param>
      /// <returns></returns>
      public static string WildCardToRegexString(this string strWildcard, bool bOpenFront, bool bOpenEnd, bool bOpenSpaces)
      {
         // For example "ab c" with all flags set gives "(^|.)*ab.*\s+c($|.)*". With no flags it
         // gives "^ab c$".
         if (String.IsNullOrEmpty(strWildcard))
            return ".*";

         StringBuilder sb = new StringBuilder(strWildcard.Length * 2);
         char ch;
         int count = 0;
         if (bOpenFront)
         {
            sb.Append("(^|.)*");
         }
         else
         {
            sb.Append("^");
         }

         while (count < strWildcard.Length)
         {
            ch = strWildcard[count++];
            switch (ch)
            {
               case '*':
                  sb.Append(".*");
                  break;
               case '?':
                  sb.Append('.');
                  break;
               case '$':
               case '(':
               case ')':
               case '+':
               case '.':
               case '[':
               case ']':
               case '^':
               case '{':
               case '}':
               case '|':
                  sb.Append('\\');
                  sb.Append(ch);
                  break;
               case '/':
               case '\\':
                  sb.Append(@"[/\\]"); // Slash and backslash are interchangeable, escaped as c# string
                  break;
               // Only the first space of a run emits ".*\s+", so several spaces need only one or
               // more whitespace characters. A leading space (count == 1) emits nothing.
               case ' ':
                  if (bOpenSpaces)
                  {
                     // Skip this if the previous character is also a space.
                     if (count > 1 && strWildcard[count - 2] != ' ')
                        sb.Append(@".*\s+");
                  }
                  else
                  {
                     sb.Append(ch);
                  }
               break;
               default:
                  sb.Append(ch);
                  break;
            }
         }
         if (bOpenEnd)
         {
            sb.Append(@"($|.)*");
         }
         else
         {
            sb.Append("$");
         }
         return sb.ToString();
      }

      /// <summary>
      /// Escape regex characters.
      /// </summary>
      /// <param name="strSource">The string to escape.</param>
      /// <returns>escaped string</returns>
      public static string EscapeRegex(this string strSource)
      {
         // Escapes the same set as Regex.Escape, except that a space is left as is. A NUL becomes
         // \x00 because a raw NUL would end the pattern text.
         if (String.IsNullOrEmpty(strSource))
            return String.Empty;

         StringBuilder sb = new StringBuilder(strSource.Length);
         char ch;
         int index = 0;
         while (index < strSource.Length)
         {
            ch = strSource[index++];
            switch (ch)
            {
               case '\0':
                  sb.Append(@"\x00");
                  break;
               // These control characters are preceded by a backslash, but the character itself is
               // kept raw, not turned into a letter escape.
               case '\a':
               case '\b':
               case '\t':
               case '\n':
               case '\v':
               case '\f':
               case '\r':
               case '#':
               case '$':
               case '(':
               case ')':
               case '*':
               case '+':
               case '.':
               case '?':
               case '[':
               case '\\':
               case ']':
               case '^':
               case '{':
               case '|':
               case '}':
                  sb.Append('\\');
                  sb.Append(ch);
                  break;
               default:
                  sb.Append(ch);
                  break;
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Unescapes the regex typeable characters \0, \r, \t, \n, and \\.
      /// </summary>
      /// <param name="strSource">The string to unescape.</param>
      /// <returns>The unescaped string.</returns>
      public static string UnescapeRegexTypeable(this string strSource)
      {
         // Turns the two-character sequences \\, \r, \n and \t back into single characters. Any
         // other escape is kept as backslash plus character.
         if (String.IsNullOrEmpty(strSource))
            return String.Empty;

         StringBuilder sb = new StringBuilder(strSource.Length);
         char ch;
         int index = 0;
         bool bEscape = false;
         while (index < strSource.Length)
         {
            ch = strSource[index++];
            if (bEscape)
            {
               switch (ch)
               {
                  case '\\':
                     sb.Append("\\");
                     break;
                  // This matches a backslash followed by a raw NUL, not the text "\0".
                  case '\0':
                     sb.Append("\0");
                     break;
                  case 'r':
                     sb.Append("\r");
                     break;
                  case 'n':
                     sb.Append("\n");
                     break;
                  case 't':
                     sb.Append("\t");
                     break;
                  default:
                     sb.Append('\\');
                     sb.Append(ch);
                     break;
               }
               bEscape = false;
            }
            else if (ch == '\\')
            {
               // A backslash at the very end of the string is dropped, because the loop ends while
               // still in escape mode.
               bEscape = true;
            }
            else
            {
               sb.Append(ch);
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Unescapes the regex.
      /// </summary>
      /// <param name="strSource">The string to unescape.</param>
      /// <returns>The unescaped string.</returns>
      public static string UnescapeRegex(this string strSource)
      {
         // Reverses escaping: escaped metacharacters become literal, and letter escapes become
         // control characters.
         if (String.IsNullOrEmpty(strSource))
            return String.Empty;

         StringBuilder sb = new StringBuilder(strSource.Length);
         char ch;
         int index = 0;
         bool bEscape = false;
         while (index < strSource.Length)
         {
            ch = strSource[index++];
            if (bEscape)
            {
               switch (ch)
               {
                  // (1) matching a special character
                  case '\\':
                     sb.Append("\\");
                     break;
                  case '\0':
                     sb.Append("\0");
                     break;
                  case '*':
                     sb.Append("*");
                     break;
                  case '+':
                     sb.Append("+");
                     break;
                  case '?':
                     sb.Append("?");
                     break;
                  case '|':
                     sb.Append("|");
                     break;
                  case '{':
                     sb.Append("{");
                     break;
                  case '}':
                     sb.Append("}");
                     break;
                  case '[':
                     sb.Append("[");
                     break;
                  case ']':
                     sb.Append("]");
                     break;
                  case '(':
                     sb.Append("(");
                     break;
                  case ')':
                     sb.Append(")");
                     break;
                  case '^':
                     sb.Append("^");
                     break;
                  case '$':
                     sb.Append("$");
                     break;
                  case '.':
                     sb.Append(".");
                     break;
                  case '#':
                     sb.Append("#");
                     break;
                  // (2) matching a control character
                  // * ctl-a/alarm/bell
                  case 'a':
                     sb.Append("\a");
                     break;
                  // * ctl-h (so called because it is a destructive backspace
                  case 'b':
                     sb.Append("\b");
                     break;
                  // * ctl-l
                  case 'f':
                     sb.Append("\f");
                     break;
                  // * ctl-k/vertical tab
                  case 'v':
                     sb.Append("\v");
                     break;
                  // * ctl-m 
                  case 'r':
                     sb.Append("\r");
                     break;
                  // * ctl-j/line feed/newline
                  case 'n':
                     sb.Append("\n");
                     break;
                  // * ctl-i
                  case 't':
                     sb.Append("\t");
                     break;
                  // Unknown escapes such as \d or \x00 are kept as written, so \x00 from
                  // EscapeRegex does not round-trip.
                  default:
                     sb.Append('\\');
                     sb.Append(ch);
                     break;
               }
               bEscape = false;
            }
            else if (ch == '\\')
            {
               bEscape = true;
            }
            else
            {
               sb.Append(ch);
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Escapes any special regex replace characters in the text.
      /// </summary>
      /// <param name="strSource">The string to escape.</param>
      /// <returns>The escaped string.</returns>
      public static string EscapeRegexReplace(this string strSource)
      {
         // Doubles each '$' so that replacement text is not read as a group reference.
         if (String.IsNullOrEmpty(strSource))
            return String.Empty;

         StringBuilder sb = new StringBuilder(strSource.Length);
         char ch;
         int index = 0;
         while (index < strSource.Length)
         {
            ch = strSource[index++];
            switch (ch)
            {
               // A NUL becomes the text \x00. Replacement strings do not interpret that escape, so
               // it is inserted literally.
               case '\0':
                  sb.Append(@"\x00");
                  break;
               case '$':
                  sb.Append('$');
                  sb.Append(ch);
                  break;
               default:
                  sb.Append(ch);
                  break;
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// An empty pattern counts as invalid even though Regex accepts it. Only ArgumentException
      /// from a bad pattern is caught.
      /// </summary>
      public static bool IsValidRegex(string pattern)
      {
         if (String.IsNullOrEmpty(pattern))
            return false;
      
         try
         {
            Regex.Match("", pattern);
         }
         catch (ArgumentException)
         {
            return false;
         }
         return true;
      }


      #endregion

      #region Values

      /// <summary>
      /// This tests to see if the string is null, empty, or full of white space.
      /// </summary>
      /// <param name="strTest">The test string.</param>
      /// <returns>true if s string is null, empty, or full of white space, otherwise false</returns>
      public static bool IsNullEmptyOrSpace(string strTest)
      {
         // Null springs true
         if (strTest == null)
         {
            return true;
         }

         // Will say a zero length string is also null.
         if (strTest.Length == 0)
         {
            return true;
         }

         // Test to see if any is not a space
         for (int i = 0; i < strTest.Length; i++)
         {
            if (!Char.IsWhiteSpace(strTest, i))
            {
               return false;
            }
         }
         // Everything is space.
         return true;
      }

      #endregion

      #region Splitting

      /// <summary>
      /// Clean split allows splitting of string, trimming, and then removes empty entries.
      /// </summary>		
      /// <returns>true if more than one entrie exist</returns>
      public static bool CleanSplit(this string strSource,
         string[] astrSeparators, char[] acTrim, List<string> listTarget)
      {
         return strSource.CleanSplit(new StringSplitter(astrSeparators, acTrim), listTarget);
      }

      /// <summary>
      /// Cleans the split.
      /// </summary>
      /// <param name="strSource">The string source.</param>
      /// <param name="astrSeparators">The astr separators.</param>
      /// <param name="acTrim">The ac trim.</param>
      /// <returns></returns>
      public static IEnumerable<string> CleanSplit(this string strSource,
         string[] astrSeparators, char[] acTrim)
      {
         return new StringSplitter(astrSeparators, acTrim).Split(strSource);
      }

      /// <summary>
      /// Cleans the split.
      /// </summary>
      /// <param name="strSource">The string source.</param>
      /// <param name="splitter">The splitter.</param>
      /// <param name="listTarget">The list target.</param>
      /// <returns></returns>
      public static bool CleanSplit(this string strSource, 
         ISplitter splitter, List<string> listTarget)
      {
         // Replaces the list contents, so the caller's earlier entries are lost.
         listTarget.Clear();
         listTarget.AddRange(splitter.Split(strSource));
         return listTarget.Count > 1;
      }

      /// <summary>
      /// Cleans the split.
      /// </summary>
      /// <param name="strSource">The string source.</param>
      /// <param name="splitter">The splitter.</param>
      /// <param name="keepToken">if set to <c>true</c> [keep token].</param>
      /// <param name="listTarget">The list target.</param>
      /// <returns></returns>
      public static bool CleanSplit(this string strSource,
         ISplitterToken splitter, bool keepToken, List<string> listTarget)
      {
         listTarget.Clear();
         foreach (SplitItem si in splitter.SplitToken(strSource))
         {
            // keepToken chooses between each item's TokenValue and its Value.
            if (keepToken)
            {
               listTarget.Add(si.TokenValue);
            }
            else
            {
               listTarget.Add(si.Value);
            }
         }
         return listTarget.Count > 1;
      }

      #endregion

      #region ToCompiledString

      /// <summary>
      /// Converts enumeration to compiled CSV or string where header enteries exist.
      /// </summary>
      /// <param name="enumString">a string enumeration.</param>
      /// <param name="cValueSeparator">the longer data for comma separated values.</param>
      /// <returns>The same string as an CSV string.</returns>
      public static string ToCompiledString(this IEnumerable<string> enumString, char cValueSeparator)
      {
         StringBuilder sb = new StringBuilder();
         CompileToCompiledString(enumString, cValueSeparator, sb);
         return sb.ToString();
      }

      /// <summary>
      /// Compile string to compiled string.
      /// </summary>
      /// <param name="enumString">The enum string.</param>
      /// <param name="cValueSeparator">The c value separator.</param>
      /// <param name="sbTarget">The sb target.</param>
      public static void CompileToCompiledString(this IEnumerable<string> enumString, char cValueSeparator, StringBuilder sbTarget)
      {
         int i = 0;
         foreach (string strValue in enumString)
         {
            if (i > 0)
            {
               sbTarget.Append(cValueSeparator);
            }
            sbTarget.Append(strValue);
            i++;
         }
      }

      #endregion

      #region Query Phrase Wildcard Modification

      /// <summary>
      /// This turns a set of space separated values into a wildcard string.
      /// 
      /// if Phrase = Wildcard
      /// then changed to *Phrase*
      /// 
      /// if Phrase = Wild card
      /// then changed to *Wild*card*
      /// </summary>
      /// <param name="strExpression">The phrase</param>
      /// <returns>Changed wildcard.</returns>
      public static string MakeOpenWildcard(this string strExpression)
      {
         if (String.IsNullOrEmpty(strExpression))
         {
            return "*";
         }
         StringBuilder sb = new StringBuilder();
         sb.Append("*");
         foreach (char ch in strExpression)
         {
            if (Char.IsWhiteSpace(ch))
            {
               if (!sb.EndsWith('*'))
               {
                  sb.Append("*");
               }
            }
            else
            {
               sb.Append(ch);
            }
         }
         if (!sb.EndsWith('*'))
         {
            sb.Append("*");
         }
         return sb.ToString();
      }

      #endregion
   }
}
