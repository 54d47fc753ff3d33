using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;

using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.Text.Parsing.Parameter;
using WelmeLio.Core.WEB.Markup.HTML.Elements;


namespace WelmeLio.Core.WEB.Extensions;

public static class ParameterBagExtensions
  {


  /// <summary>
  /// Sets a <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/> by parsing a HTML header segment at the beginning of a source string.
  /// </summary>
  /// <param name="parameterBag">The parameter bag.</param>
  /// <param name="strSource">The source string containing the <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/>.</param>
  /// <param name="exitMode">The exit condition encountered.</param>
  /// <returns>The length of the section of the string parsed.</returns>
  public static int SetFromHTMLHeader(this IValueBag<string, string> parameterBag, string strSource,
                                      ParameterHeaderParser.ExitMode exitMode)
    {
    // Clearing first makes the bag hold only the parsed header; AddFromHTMLHeader merges instead.
    parameterBag.Clear();
    return AddFromHTMLHeader(parameterBag, strSource, exitMode);
    }

  /// <summary>
  /// Adds a <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/> by parsing a HTML header segment at the beginning of a source string.
  /// </summary>
  /// <param name="parameterBag">The parameter bag.</param>
  /// <param name="strSource">The source string containing the <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/>.</param>
  /// <param name="exitMode">The exit condition encountered.</param>
  /// <returns>The length of the section of the string parsed.</returns>
  public static int AddFromHTMLHeader(this IValueBag<string, string> parameterBag, string strSource, ParameterHeaderParser.ExitMode exitMode)
    {
    // Null or empty input leaves the bag untouched and reports zero characters parsed.
    if(string.IsNullOrEmpty(strSource)) return 0;
    ParameterHeaderParser parsHeader= new ParameterHeaderParser(exitMode);

    IEnumerable<ParameterHeaderParser.Entry> lstEntries = parsHeader.ProcessExpression(strSource);

    foreach (ParameterHeaderParser.Entry entHeader in lstEntries)
         parameterBag[entHeader.Name] = entHeader.Value; // updated/add parameter

    // The returned count lets the caller continue parsing the remainder of the source after the
    // header.
    return parsHeader.HeaderLength;
    }

  public static string ToHTMLHeader (this IValueBag<string, string> parameterBag)
    {
    StringBuilder sbResult = new StringBuilder();
    CompileToHTMLHeader(parameterBag, sbResult);
    return sbResult.ToString();
    }

  public static void CompileToHTMLHeader (this IValueBag<string, string> parameterBag, StringBuilder sbTarget)
    {
    int iParamNo = 0;
    foreach (KeyValuePair<string, string> kpParam in parameterBag )
         {
         // Entries are separated by line breaks, with none before the first or after the last.
         if (iParamNo > 0) sbTarget.AppendLine();
         sbTarget.Append(kpParam.Key.HtmlEncode()); 
         // A null value writes the bare name with no colon, so the name alone marks the entry.
         if(kpParam.Value != null)
           {
           sbTarget.Append(":");
           // The value is appended as is, while the key is HTML-encoded.
           sbTarget.Append(kpParam.Value);
           }


         iParamNo++;
         }
    }

  /// <summary>
  /// Sets a <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/> by passing in properties.
  /// </summary>
  /// <param name="parameterBag">The parameter bag.</param>
  /// <param name="strSource">The source string containing the properties.</param>
  public static void SetFromHTMLParams(this IValueBag<string, string> parameterBag,string strSource)
    {
    parameterBag.Clear();
    AddFromHTMLParams(parameterBag, strSource);
    }

    /// <summary>
    /// Adds a <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/> by passing in properties.
    /// </summary>
    /// <param name="parameterBag">The parameter bag.</param>
    /// <param name="strSource">The source string containing the properties.</param>
    public static void AddFromHTMLParams(this IValueBag<string, string> parameterBag, string strSource)
        {
        // Null or empty input adds nothing and leaves existing entries in place.
        if(string.IsNullOrEmpty(strSource)) return;
        ParameterListParser parsParams= new ParameterListParser();

        IEnumerable<ParameterListParser.Entry> lstEntries = parsParams.ProcessExpression(strSource);

        foreach (ParameterListParser.Entry entHeader in lstEntries)
            parameterBag[entHeader.Name] = entHeader.Value; // updated/add parameter
        }

    public static string ToHTMLParams (this IValueBag<string, string> parameterBag)
        {
        StringBuilder sbResult = new StringBuilder();
        CompileToHTMLParams(parameterBag, sbResult);
        return sbResult.ToString();
        }

    public static void CompileToHTMLParams (this IValueBag<string, string> parameterBag, StringBuilder sbTarget)
        {
        int iParamNo = 0;
        foreach (KeyValuePair<string, string> kpParam in parameterBag )
            {
            if (iParamNo > 0) sbTarget.Append(" ");
            sbTarget.Append(kpParam.Key.HtmlEncode()); 
            if(kpParam.Value != null)
                {
                // Values containing a double quote are wrapped in single quotes instead; a single
                // quote inside those is written as an entity so it cannot end the value.
                char chQuote = kpParam.Value.IndexOf('\"') == -1 ? '\"' : '\'';
                sbTarget.Append("=");
                sbTarget.Append(chQuote);
                sbTarget.Append(chQuote == '\'' ? kpParam.Value.Replace("'", "&#39;") : kpParam.Value);
                sbTarget.Append(chQuote);
                }

            iParamNo++;
            }
        }

  /// <summary>
  /// Sets a <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/> by passing in query.
  /// </summary>
  /// <param name="parameterBag">The parameter bag.</param>
  /// <param name="strSource">The source string containing the query.</param>
  /// <param name="funcDecode">Function to decode the encoded value.</param>
  public static void SetFromHTMLQuery(this IValueBag<string, string> parameterBag, string strSource,
                                      Func<string, string> funcDecode)
    {
    parameterBag.Clear();
    AddFromHTMLQuery(parameterBag, strSource, funcDecode);

    }

  /// <summary>
  /// Adds a <see cref="ValueListBase{TKey, TValue} of <see cref="KeyValuePair{TKey,TValue}"/>"/> by passing query passing in query.
  /// </summary>
  /// <param name="parameterBag">The parameter bag.</param>
  /// <param name="strSource">The source string containing the properties.</param>
  /// <param name="funcDecode">Function to decode the encoded value.</param>
  public static void AddFromHTMLQuery(this IValueBag<string, string> parameterBag,string strSource,
                                      Func<string,string> funcDecode)
    {
    if(string.IsNullOrEmpty(strSource)) return;
    // A value runs up to the next '&' or the end of the text; names run to the first '=' or '&'.
    Regex regQuery = new Regex(@"(?<name>[^=&]*)=(?<value>[^&]*)(&|$)",RegexOptions.Compiled);

    MatchCollection mcolMatches;

    string strName = null;
    string strValue =null;


    // cut off optional question prefix if present
    int iPos =strSource.IndexOf('?');
    if (iPos > -1)  
      mcolMatches= regQuery.Matches(strSource.Substring(iPos+1));
    else
      mcolMatches = regQuery.Matches(strSource);

    foreach (Match matchSearch in mcolMatches)
      {
      // Names and values are decoded separately after the split, so an encoded '&' or '=' inside
      // them does not break the pairing.
      strName = funcDecode.Invoke(matchSearch.Groups["name"].Value);
      strValue = funcDecode.Invoke(matchSearch.Groups["value"].Value);

      // A repeated name overwrites the earlier value; the last occurrence wins.
      parameterBag[strName]= strValue;
      }
    }

  public static string ToHTMLQueryString (this IValueBag<string, string> parameterBag , Func<string, string> funcEncode)
    {
    StringBuilder sbResult = new StringBuilder();
    CompileToHTMLQuery(parameterBag, funcEncode, sbResult);
    return sbResult.ToString();
    }

  public static void CompileToHTMLQuery (this  IValueBag<string, string> parameterBag, Func<string, string> funcEncode, StringBuilder sbTarget)
    {
    int iParamNo = 0;
    foreach (KeyValuePair<string, string> kpParam in parameterBag )
      {
      if (iParamNo > 0) sbTarget.Append("&");
      sbTarget.Append(funcEncode(kpParam.Key)); 
      // Null and empty values still write the '=', so the name reads back with an empty value.
      sbTarget.Append("=");
      if (!string.IsNullOrEmpty(kpParam.Value))
        {
        sbTarget.Append(funcEncode(kpParam.Value));
        }
      iParamNo++;
      }
    }
  }
