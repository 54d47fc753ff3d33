using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Comparing;

// Diff Result Object Library
namespace WelmeLio.Core.Text.Comparison
{
    internal static class CompatibilityExtensions
    {
        /// <summary>
        /// Java has a splice function on its list that is an inplace
        /// removal of a range of items and then insertation of another set of objects.
        ///
        /// This is unique from remove and then insert because the 
        /// return is a list copy of what was removed
        ///
        /// I implemented it as an extention object that is identical to Java and JavaScript
        ///
        /// https://www.w3schools.com/jsref/jsref_splice.asp
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="input"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static List<T> Splice<T>(this List<T> input, int start, int count, params T[] objects)
        {
            // GetRange throws on a bad start or count before anything is removed, so the list is
            // unchanged on failure.
            List<T> results = input.GetRange(start, count);
            input.RemoveRange(start, count);
            // Insertion happens at the same start as the removal. For example, [a,b,c,d].Splice(1,
            // 2, x) leaves [a,x,d] and returns [b,c].
            input.InsertRange(start, objects);

            return results;
        }

        /// <summary>
        /// Emulates Java String.substring in .NET
        /// </summary>
        /// <param name="s"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static string JavaSubstring(this string s, int begin, int end)
        {
            // End is exclusive, so "hello".JavaSubstring(1, 3) is "el". An end before begin gives
            // a negative length and throws.
            return s.Substring(begin, end - begin);
        }
    }

    /// <summary>
    /// One step of a text difference: an operation paired with the text it applies to.
    /// </summary>
    public class Diff
    {
        public Operation operation;
        // One of: INSERT, DELETE or EQUAL.

        public string text;
        // The text associated with this diff operation.

        /// <summary>
        /// Constructor.  Initializes the diff with the provided values.
        /// </summary>
        /// <param name="operation">One of INSERT, DELETE or EQUAL.</param>
        /// <param name="text">The text being applied.</param>
        public Diff(Operation operation, string text)
        {
            // Construct a diff with the specified operation and text.
            this.operation = operation;
            this.text = text;
        }

        /// <summary>
        /// Display a human-readable version of this Diff.
        /// </summary>
        /// <returns>text version.</returns>
        public override string ToString()
        {
            // Newlines are shown as a pilcrow so the output stays on one line. Here and in
            // GetHashCode, text must not be null.
            string prettyText = this.text.Replace('\n', '\u00b6');
            return "Diff(" + this.operation + ",\"" + prettyText + "\")";
        }

        /// <summary>
        /// Is this Diff equivalent to another Diff?
        /// </summary>
        /// <param name="obj">Another Diff to compare against.</param>
        /// <returns>true or false.</returns>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The "as" cast gives null for any non-Diff object, so other types compare unequal
            // without throwing.
            Diff p = obj as Diff;

            if (p == null)
            {
                return false;
            }

            // String == compares by value, so two separate Diffs with equal text are equal.
            return p.operation == this.operation && p.text == this.text;
        }

        /// <summary>
        /// Picked for Diff-typed arguments, which avoids the cast in the object overload.
        /// </summary>
        public bool Equals(Diff obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj.operation == this.operation && obj.text == this.text;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal Diffs always hash alike.
            return text.GetHashCode() ^ operation.GetHashCode();
        }
    }
}
