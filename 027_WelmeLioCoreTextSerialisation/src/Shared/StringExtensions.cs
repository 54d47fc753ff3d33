// @file StringExtensions.cs
//
// @brief contains extension functions on strings used in XML Serialisation
//
namespace WelmeLio.Core.Text.Serialisation.Shared
{
    using WelmeLio.Core.Text.Serialisation.Extensions;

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
            // Capacity is sized up front so appends never regrow, e.g. "  " times 3 reserves 6
            // chars. A negative product makes the constructor throw, and a null source throws on
            // Length.
            var sbOutput = new System.Text.StringBuilder(intMultiplier * strSource.Length);

            // Zero or negative multipliers skip the loop and give an empty string.
            for (int intCount = 0; intCount < intMultiplier; intCount++)
            {
                sbOutput.Append(strSource);
            }

            return sbOutput.ToString();
        }
    }
}
