/*
 * Bag helpers for merging one object bag into another and for converting string bags to and from a
 * compact text form. In that form, pairs are split by a field separator and each name is split
 * from its value by a value separator, as in a=1;b=2. Parsing writes through the bag indexer, so
 * the target bag's rules for empty values and key comparison apply.
 */
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Extensions
{
    public static class ValueBagExtensions
    {
        public static void AddMerge(this IValueBag<string, object> valueBag, IValueBag<string, object> sourceBag, bool overWrite = false)
        {
            foreach (KeyValuePair<string, object> itemPair in sourceBag)
            {
                // Without overWrite, only keys absent from the target are copied; assignment goes
                // through the target's indexer, so its empty-value rule applies.
                if (overWrite || !valueBag.Contains(itemPair.Key))
                    valueBag[itemPair.Key] = itemPair.Value;
            }
        }

        public static int AddCompiledString(this IValueBag<string, string> valueBag, string strSource, char cFieldSeparator, char cValueSeparator, Func<string, string> funcDecode)
        {
            int intCount = 0;

            // Each field is trimmed, then only the first value separator divides name from value:
            // with '=', a=b=c gives name a and value b=c, and 'a = 1' gives name "a " and value "
            // 1". Fields without the separator are skipped and not counted.
            foreach (string item in strSource.Split(cFieldSeparator))
            {
                string strAssignment = item.Trim();
                int intValueOffset = strAssignment.IndexOf(cValueSeparator);
                if (intValueOffset >= 0)
                {
                    string strResolvedName = strAssignment.Substring(0, intValueOffset);
                    string strResolvedValue = strAssignment.Substring(intValueOffset + 1);
                    if (funcDecode != null)
                        strResolvedValue = funcDecode(strResolvedValue);
                    valueBag[strResolvedName] = strResolvedValue;
                    // Counts every pair parsed, including ones the indexer removed as empty and
                    // ones that replaced an earlier duplicate.
                    intCount++;
                }
            }

            return intCount;
        }

        public static string ToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator)
        {
            StringBuilder sbOutput = new StringBuilder();
            CompileToCompiledString(valueBag, cFieldSeparator, cValueSeparator, null, sbOutput);

            return sbOutput.ToString();
        }

        public static string ToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator, Func<string, string> funcClean)
        {
            StringBuilder sbOutput = new StringBuilder();

            CompileToCompiledString(valueBag, cFieldSeparator, cValueSeparator, funcClean, sbOutput);

            return sbOutput.ToString();
        }

        public static void CompileToCompiledString(this IValueBag<string, string> valueBag, char cFieldSeparator, char cValueSeparator, Func<string, string> funcClean, StringBuilder sbTarget)
        {
            string strValue;

            foreach (KeyValuePair<string, string> item in valueBag)
            {
                // Separator placement depends on the builder's current length, so appending into a
                // non-empty sbTarget starts with a field separator.
                if (sbTarget.Length > 0)
                    sbTarget.Append(cFieldSeparator);
                sbTarget.Append(item.Key);
                if (funcClean != null)
                    strValue = funcClean(item.Value);
                else
                    strValue = item.Value;
                // A blank value after cleaning writes the name alone, without a value separator,
                // and AddCompiledString skips such a field when reading it back.
                if (string.IsNullOrWhiteSpace(strValue))
                    continue;
                sbTarget.Append(cValueSeparator);
                sbTarget.Append(strValue);
            }
        }
    }
}
