/*
 * Converts a string-to-string value bag to and from three text forms: header-style lines, HTML
 * attribute lists and URL query strings. Each form has four methods: Set clears the bag and then
 * calls Add, Add parses text into the bag, To returns a new string, and CompileTo appends to a
 * builder the caller passes in. Header and attribute text are parsed by ParameterHeaderParser and
 * ParameterListParser, while query text is parsed with a regular expression. Query names and
 * values go through a decode or encode function that the caller supplies. Each parsed entry is
 * stored through the bag's indexer, so the bag decides what happens to a repeated name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.Collections.ValueBag;
using WelmeLio.Core.Text.Collections.ValueBag.Interfaces;
using WelmeLio.Core.Text.Parsing.Parameter;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.Text.Extensions
{
   public static class ParameterBagExtensions
   {
      #region HTML

      public static int SetFromHTMLHeader(this IValueBag<string, string> parameterBag, string strSource, ParameterHeaderParser.ExitMode exitMode)
      {
         // Clearing first drops entries absent from strSource; calling Add alone would merge them
         // with what the bag already holds.
         parameterBag.Clear();
         return AddFromHTMLHeader(parameterBag, strSource, exitMode);
      }

      public static int AddFromHTMLHeader(this IValueBag<string, string> parameterBag, string strSource, ParameterHeaderParser.ExitMode exitMode)
      {
         // A null or empty source leaves the bag untouched and reports a header length of 0.
         if (String.IsNullOrEmpty(strSource))
            return 0;

         ParameterHeaderParser php = new ParameterHeaderParser(exitMode);
         foreach (ParameterHeaderParser.Entry entry in php.ProcessExpression(strSource))
         {
            parameterBag[entry.Name] = entry.Value;
         }
         // HeaderLength is read only after the loop has taken every entry from the parser.
         return php.HeaderLength;
      }

      public static string ToHTMLHeader(this IValueBag<string, string> parameterBag)
      {
         StringBuilder sb = new StringBuilder();
         CompileToHTMLHeader(parameterBag, sb);
         return sb.ToString();
      }

      public static void CompileToHTMLHeader(this IValueBag<string, string> parameterBag, StringBuilder sbTarget)
      {
         // i counts the pairs already written, so a line break goes before every pair but the
         // first.
         int i = 0;
         foreach (KeyValuePair<string, string> kv in parameterBag)
         {
            if (i > 0)
            {
               sbTarget.AppendLine();
            }
            // Only the key is HTML-encoded; the value is appended as is. A null value writes the
            // bare name with no colon, so {a:"1", b:null} becomes "a:1", a line break, then "b".
            sbTarget.Append(HTMLText.HtmlEncode(kv.Key));
            if (kv.Value != null)
            {
               sbTarget.Append(":");
               sbTarget.Append(kv.Value);
            }

            i++;
         }
      }


      public static void SetFromHTMLParams(this IValueBag<string, string> parameterBag, string strSource)
      {
         parameterBag.Clear();
         AddFromHTMLParams(parameterBag, strSource);
      }

      public static void AddFromHTMLParams(this IValueBag<string, string> parameterBag, string strSource)
      {
         if (String.IsNullOrEmpty(strSource))
            return;

         ParameterListParser plp = new ParameterListParser();
         foreach (ParameterListParser.Entry entry in plp.ProcessExpression(strSource))
         {
            parameterBag[entry.Name] = entry.Value;
         }
      }

      public static string ToHTMLParams(this IValueBag<string, string> parameterBag)
      {
         StringBuilder sb = new StringBuilder();
         CompileToHTMLParams(parameterBag, sb);
         return sb.ToString();
      }

      public static void CompileToHTMLParams(this IValueBag<string, string> parameterBag, StringBuilder sbTarget)
      {
         int i = 0;
         foreach (KeyValuePair<string, string> kv in parameterBag)
         {
            if (i > 0)
            {
               sbTarget.Append(" ");
            }
            // A null value writes the bare attribute name, so entries are joined by single spaces,
            // as in: a="1" b.
            sbTarget.Append(HTMLText.HtmlEncode(kv.Key));
            if (kv.Value != null)
            {
               // Uses double quotes unless the value has one, in which case it uses single quotes;
               // a single quote inside those is written as an entity so it cannot end the value.
               char chEncoder = kv.Value.IndexOf('\"') == -1 ? '\"' : '\'';

               // Example: the value it's "x" contains a double quote, so it is written as
               // ='it&#39;s "x"'.
               sbTarget.Append("=");
               sbTarget.Append(chEncoder);
               sbTarget.Append(chEncoder == '\'' ? kv.Value.Replace("'", "&#39;") : kv.Value);
               sbTarget.Append(chEncoder);
            }

            i++;
         }
      }

      public static void SetFromHTMLQuery(this IValueBag<string, string> parameterBag, string strSource, Func<string, string> funcDecode)
      {
         parameterBag.Clear();
         AddFromHTMLQuery(parameterBag, strSource, funcDecode);
      }

      public static void AddFromHTMLQuery(this IValueBag<string, string> parameterBag, string strSource, Func<string, string> funcDecode)
      {
         if (String.IsNullOrEmpty(strSource))
            return;

         // A value runs up to the next '&' or the end of the text; a name runs to the first '=' or '&'.
         System.Text.RegularExpressions.Regex letRegex = new System.Text.RegularExpressions.Regex(@"(?<name>[^=&]*)=(?<value>[^&]*)(&|$)",
            System.Text.RegularExpressions.RegexOptions.Compiled);

         string nameKey = null;
         string nameValue = null;

         System.Text.RegularExpressions.MatchCollection matches;
         // Everything up to and including the first '?' is skipped, so a full URL can be passed
         // in; without a '?' the whole text is parsed.
         int iPos = strSource.IndexOf('?');
         if (iPos > -1)
         {
            matches = letRegex.Matches(strSource.Substring(iPos + 1));
         }
         else
         {
            matches = letRegex.Matches(strSource);
         }
         // A piece with no '=' never matches and is dropped, so "x?a&b=1" adds only b with the
         // value "1".
         foreach (System.Text.RegularExpressions.Match match in matches)
         {
            // funcDecode runs on the name and on the value separately, after the text has been
            // split on '&' and '=', so encoded separators inside them are kept as data.
            nameKey = funcDecode(match.Groups["name"].Value);
            nameValue = funcDecode(match.Groups["value"].Value);
            parameterBag[nameKey] = nameValue;
         }
      }

      public static string ToHTMLQueryString(this IValueBag<string, string> parameterBag, Func<string, string> funcEncode)
      {
         StringBuilder sb = new StringBuilder();
         CompileToHTMLQuery(parameterBag, funcEncode, sb);
         return sb.ToString();
      }

      /// <summary>
      /// Writes name=value pairs joined by '&amp;', with both passed through funcEncode. A null or
      /// empty value writes the name and '=' only, so re-reading it gives an empty value, not null.
      /// </summary>
      public static void CompileToHTMLQuery(this IValueBag<string, string> parameterBag, Func<string, string> funcEncode, StringBuilder sbTarget)
      {
         int i = 0;
         foreach (KeyValuePair<string, string> kv in parameterBag)
         {
            if (i > 0)
            {
               sbTarget.Append("&");
            }
            // The key is always passed through funcEncode, even when the value is empty.
            sbTarget.Append(funcEncode(kv.Key));
            sbTarget.Append("=");
            if (!String.IsNullOrEmpty(kv.Value))
            {
               sbTarget.Append(funcEncode(kv.Value));
            }
            i++;
         }
      }

      #endregion
   }
}
