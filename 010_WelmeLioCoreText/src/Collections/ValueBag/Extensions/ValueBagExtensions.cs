/*
 * Extension methods that copy entries between value bags and convert a string-keyed bag to and
 * from a flat text of key/value pairs. AddCompiledString splits the text on a field separator,
 * then splits each segment at its first value separator. ToCompiledString and
 * CompileToCompiledString write the pairs back in the bag's enumeration order, optionally passing
 * each value through a clean function first. A key whose value is blank is written without a value
 * separator, and such a segment is skipped when the text is read back.
 */
using WelmeLio.Core.Text.Collections.ValueBag.Interfaces;
using System;
using System.Text;

namespace WelmeLio.Core.Text.Collections.ValueBag.Extensions
{
    public static class ValueBagExtensions
    {
        /// <summary>
        /// Copies every entry of sourceBag into valueBag; keys already present are kept unless
        /// overWrite is true. Assignments go through the target's indexer, so its own rules for
        /// empty values apply.
        /// </summary>
        public static void AddMerge(this IValueBag<string, object> valueBag, IValueBag<string, object> sourceBag, bool overWrite = false)
        {
            foreach (var kvpValue in sourceBag)
            {
                if (overWrite || !valueBag.Contains(kvpValue.Key))
                {
                    valueBag[kvpValue.Key] = kvpValue.Value;
                }
            }
        }
        public static int AddCompiledString(this IValueBag<string, string> valueBag, string strSource, char cFieldSeparator, char cValueSeparator, Func<string, string> funcDecode)
        {
            int iCount = 0;
            // Only each whole segment is trimmed, not the key and value separately. Example with
            // ';' and '=': "a=1; b ;c=x=y" gives a→"1" and c→"x=y", while "b" lacks '=' and is
            // skipped, so 2 is returned.
            foreach (var strSegment in strSource.Split(cFieldSeparator))
            {
                string strNextSegment = strSegment.Trim();
                int iSeparatorPos = strNextSegment.IndexOf(cValueSeparator);
                if (iSeparatorPos >= 0)
                {
                    string strID = strNextSegment.Substring(0, iSeparatorPos);
                    string strValue = strNextSegment.Substring(iSeparatorPos + 1);
                    if (funcDecode != null)
                    {
                        strValue = funcDecode.Invoke(strValue);
                    }
                    // A repeated key overwrites the earlier value but is counted again, so the
                    // result counts accepted segments, not distinct keys.
                    valueBag[strID] = strValue;
                    iCount++;
                }
            }
            return iCount;
        }
        public static string ToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator)
        {
            StringBuilder sb = new StringBuilder();
            valueBag.CompileToCompiledString(cFieldSeparator, cValueSeparator, null, sb);
            return sb.ToString();
        }

        public static string ToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator, Func<string, string> funcClean)
        {
            StringBuilder sb = new StringBuilder();
            valueBag.CompileToCompiledString(cFieldSeparator, cValueSeparator, funcClean, sb);
            return sb.ToString();
        }
        public static void CompileToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator, Func<string, string> funcClean, StringBuilder sbTarget)
        {
            foreach (var kvpValue in valueBag)
            {
                // The separator test looks at the whole builder, so appending to a non-empty
                // sbTarget puts a field separator before the first pair as well.
                if (sbTarget.Length > 0)
                {
                    sbTarget.Append(cFieldSeparator);
                }
                sbTarget.Append(kvpValue.Key);
                string strValue;
                if (funcClean != null)
                {
                    strValue = funcClean.Invoke(kvpValue.Value);
                }
                else
                {
                    strValue = kvpValue.Value;
                }
                // Values that are null, empty or whitespace after cleaning are left out, and only
                // the key is written.
                if (!string.IsNullOrWhiteSpace(strValue))
                {
                    sbTarget.Append(cValueSeparator);
                    sbTarget.Append(strValue);
                }
            }
        }
    }
}
