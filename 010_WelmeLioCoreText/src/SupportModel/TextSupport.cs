using System;

namespace WelmeLio.Core.Text.SupportModel
{
    /// <summary>
    /// Provides string focustions not provided by .net or extra focustions 
    /// </summary>
    public class TextSupport
    {
        /// <summary>
        /// Finds the zero-based index of the final occurrence of a specified String within this instance. The invariant culture determines the type of comparison.
        /// </summary>
        /// <param name="text">the source string</param>
        /// <param name="value">The string that may or may not occur within text</param>
        /// <returns>The int value of the LastIndex value</returns>
        public int LastIndexOf(string text, string value)
        {
            if (text == null || value == null)
            {
                throw new FormatException("LastIndexOf() requires two string parameters.");
            }

            return text.LastIndexOf(value, StringComparison.InvariantCulture);
        }
        /// <summary>
        /// Pads the string PadLeft width to include enough text to equal the input width using the padding given.  
        /// </summary>
        /// <param name="text">the input string</param>
        /// <param name="width">the width of the minimum string to include padding</param>
        /// <param name="padding">padding is a single character string used for padding</param>
        public string PadLeft(string text, int width, string padding)
        {
            if (text == null)
            {
                throw new FormatException("PadLeft() requires a string Input, an integer DesiredStringLength, and a single Padding character.");
            }
            if (width < 1)
            {
                throw new ArgumentException("PadLeft() requires a DesiredStringLength for parameter 2 that is >= 1.");
            }
            if (padding == null || padding.Length != 1)
            {
                throw new ArgumentException("PadLeft() requires a single character string for parameter 3.");
            }

            return text.PadLeft(width, padding[0]);
        }
    }
}
