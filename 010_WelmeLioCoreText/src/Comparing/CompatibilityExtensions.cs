/*
 * Provides list and string helpers: Splice replaces a range in place and returns the removed
 * items, and JavaSubstring takes an end index.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Comparing
{
    internal static class CompatibilityExtensions
    {
        public static List<T> Splice<T>(this List<T> input, int start, int count, params T[] objects)
        {
            List<T> deletedRange = input.GetRange(start, count);
            input.RemoveRange(start, count);
            input.InsertRange(start, objects);
            return deletedRange;
        }

        public static string JavaSubstring(this string s, int begin, int end)
        {
            // Turns the exclusive end index into a length, so (2, 5) takes three characters.
            return s.Substring(begin, end - begin);
        }
    }
}
