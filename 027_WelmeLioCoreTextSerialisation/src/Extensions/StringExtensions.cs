// @file STring.cs
//
namespace WelmeLio.Core.Text.Serialisation.Extensions
{
    /// <summary>
    /// Extenstions on the base string class
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Adds a string to itself
        /// </summary>
        /// <param name="strSource">The base string</param>
        /// <param name="intMultiplier">Number of times to add the string to itself (for indentation)</param>
        /// <returns>String consisting of strSource added to itself intMultipler times.</returns>
        public static string Multiply(this string strSource, int intMultiplier)
        {
            // Preallocates the exact final length, e.g. "\t" times 4 gives 4. A null source or a
            // negative product throws here, before any appending.
            var sbOutput = new System.Text.StringBuilder(intMultiplier * strSource.Length);

            // An empty source always yields an empty result.
            for (int intCount = 0; intCount < intMultiplier; intCount++)
            {
                sbOutput.Append(strSource);
            }

            return sbOutput.ToString();
        }
    }
}
