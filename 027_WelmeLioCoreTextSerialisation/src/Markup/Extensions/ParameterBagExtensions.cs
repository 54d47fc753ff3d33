using System;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.Markup.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;

namespace WelmeLio.Core.Text.Serialisation.Markup.Extensions
{

    /// <summary>
    /// Helper methods for name-value pair lists.
    /// </summary>
    public static class ParameterBagExtensions
    {


        #region HTML Parameter Parsing


      /// <summary>
      /// Takes a delimited string of HTML parameters of the form:
      /// name1="value1" name2="value2" ....
      /// where the string is delimited by space, and may be quoted single or double.
      /// </summary>
      /// <param name="parameterBag"></param>
      /// <param name="strSource">The delimited input.</param>
      public static void SetFromHTMLParams(this ParameterBag parameterBag, string strSource)
        {
            parameterBag.Clear();
            AddFromHTMLParams(parameterBag, strSource);
        }

      /// <summary>
      /// Takes a delimited string of HTML parameters of the form:
      /// name1="value1" name2="value2" ....
      /// where the string is delimited by space, and may be quoted single or double.
      /// </summary>
      /// <param name="parameterBag"></param>
      /// <param name="strSource">The HTML Params string.</param>
      public static void AddFromHTMLParams(this IValueBag<string, string> parameterBag, string strSource)
        {
            if (string.IsNullOrEmpty(strSource)) return;
            ParameterBagParser parser = new ParameterBagParser();
            foreach (ParameterBagParser.Entry entry in parser.ProcessExpression(strSource))
            {
                // Assigning by index means a later duplicate name overwrites the earlier value
                // rather than adding a second entry.
                parameterBag[entry.Name] = entry.Value;
            }
        }


      /// <summary>
      /// Converts the current value bag into a string representing HTML parameters for an element (or similar markup language).
      /// </summary>
      /// <param name="parameterBag"></param>
      /// <returns></returns>
      public static string ToHTMLParams(this IValueBag<string, string> parameterBag)
        {
            StringBuilder sbTarget = new StringBuilder();
            parameterBag.CompileToHTMLParams(sbTarget);
            return sbTarget.ToString();
        }


      public static void CompileToHTMLParams(this IValueBag<string, string> parameterBag, StringBuilder sbTarget)
        {
            int i = 0;
            foreach (var kvp in parameterBag)
            {
                if (i > 0) sbTarget.Append(" ");

                // Names are HTML-encoded but values are written as they stand.
                sbTarget.Append(HTMLText.HtmlEncode(kvp.Key));
                // A null value writes the name alone as a bare attribute, which mirrors how the
                // parser reads one.
                if (kvp.Value != null)
                {
                    // Double quotes are used unless the value contains one; a single quote inside
                    // single quotes is written as an entity so it cannot end the value.
                    char cDelimit = (kvp.Value.IndexOf('"') == -1) ? '"' : '\'';

                    sbTarget.Append("=");
                    sbTarget.Append(cDelimit);
                    sbTarget.Append(cDelimit == '\'' ? kvp.Value.Replace("'", "&#39;") : kvp.Value);
                    sbTarget.Append(cDelimit);
                }
                i++;
            }
        }



        #endregion


        #region QUery String Parsing


      /// <summary>
      /// Parses a query string [unencoded] into this variable list.
      /// </summary>
      /// <param name="parameterBag"></param>
      /// <param name="strSource">Contents of the query string.</param>
      /// <param name="funcDecode">The function to use to decode parameters (if present)</param>
      public static void SetFromHTMLQuery(this IValueBag<string, string> parameterBag, string strSource, Func<string, string> funcDecode)
        {
            parameterBag.Clear();
            AddFromHTMLQuery(parameterBag, strSource, funcDecode);
        }


        /// <summary>
        /// Parses a query string [unencoded] into this variable list.
        /// </summary>
      /// <param name="parameterBag"></param>
      /// <param name="strSource">Contents of the query string, this may include the '?' but doesn't have to.</param>
        /// <param name="funcDecode">The function to use to decode parameters (if present)</param>
        public static void AddFromHTMLQuery(this IValueBag<string, string> parameterBag, string strSource, Func<string, string> funcDecode)
        {
            if (string.IsNullOrEmpty(strSource)) return;

            // Pairs without "=" never match and are dropped, so "a&b=1" yields only b.
            Regex regexParamGrabber = new Regex(@"(?<name>[^=&]*)=(?<value>[^&]*)(&|$)", RegexOptions.Compiled);

            MatchCollection mcParams;

            string strName = null;
            string strValue = null;

            // Only text after the first "?" is parsed, so a full URL can be passed in.
            int intQueryPos = strSource.IndexOf('?');

            if (intQueryPos > -1)
            {
                mcParams = regexParamGrabber.Matches(strSource.Substring(intQueryPos + 1));
            }
            else
            {
                mcParams = regexParamGrabber.Matches(strSource);
            }

            foreach (Match mParam in mcParams)
            {
                // The name and value are decoded after splitting, so encoded "&" or "=" inside
                // them does not split pairs.
                strName = funcDecode(mParam.Groups["name"].Value);
                strValue = funcDecode(mParam.Groups["value"].Value);
                parameterBag[strName] = strValue;
            }

        }



        /// <summary>
        /// Converts the current value bag into a string representing HTML query parameters for an element (or similar markup language).
        /// </summary>
      /// <param name="parameterBag"></param>
        /// <param name="funcEncode"></param>
      /// <returns></returns>
        public static string ToHTMLQueryString(this IValueBag<string, string> parameterBag, Func<string, string> funcEncode)
        {
            StringBuilder sbTarget = new StringBuilder();
            parameterBag.CompileToHTMLQuery(funcEncode, sbTarget);
            return sbTarget.ToString();
        }


      /// <summary>
      /// 
      /// </summary>
      /// <param name="parameterBag"></param>
      /// <param name="funcEncode"></param>
      /// <param name="sbTarget"></param>
      public static void CompileToHTMLQuery(this IValueBag<string, string> parameterBag, Func<string, string> funcEncode, StringBuilder sbTarget)
        {
            int i = 0;
            foreach (var kvp in parameterBag)
            {

                if (i > 0) sbTarget.Append("&");

                sbTarget.Append(funcEncode(kvp.Key));
                // Null and empty values still write the "=", so the name reads back with an empty
                // value.
                sbTarget.Append("=");
                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    sbTarget.Append(funcEncode(kvp.Value));
                }
                i++;
            }
        }


        #endregion
    }
}
