#region Using Directive

using System.Collections.Generic;
using System.Text;
using System;

#endregion Using Directive

namespace WelmeLio.Core.Text.Helper
{

    public class RomanNumeral
    {

        #region Properties

        public static readonly Dictionary<char, uint> RomanNumberDictionary;

        public static readonly Dictionary<uint, string> NumberRomanDictionary;

        public static readonly string MatchExpression;

        #endregion Properties

        #region Constructors

        static RomanNumeral()
        {
            // Each group matches one decimal place from thousands down to units; every part can be
            // empty, so the pattern also matches an empty string.
            MatchExpression = "(M*(C[MD]|D?C*)(X[CL]|L?X*)(I[XV]|V?I*))";

            RomanNumberDictionary = new Dictionary<char, uint>()
            {
                { 'I', 1 },
                { 'V', 5 },
                { 'X', 10 },
                { 'L', 50 },
                { 'C', 100 },
                { 'D', 500 },
                { 'M', 1000 },
            };

            // The foreach in To depends on these entries being enumerated largest first, with the
            // subtractive pairs placed before their smaller single letters.
            NumberRomanDictionary = new Dictionary<uint, string>()
            {
                { 1000, "M" },
                { 900, "CM" },
                { 500, "D" },
                { 400, "CD" },
                { 100, "C" },
                { 90, "XC" },
                { 50, "L" },
                { 40, "XL" },
                { 10, "X" },
                { 9, "IX" },
                { 5, "V" },
                { 4, "IV" },
                { 1, "I" },
            };

        }

        #endregion Constructors

        #region Methods


        /// <summary>
        /// Determines whether the specified roman character is part of the roman numeral dictionary.
        /// </summary>
        public static bool IsDigit(char c)
        {
            return RomanNumberDictionary.ContainsKey(char.ToUpper(c));
        }


        /// <summary>
        /// Determines whether the specified value lies within the convertible range.
        /// </summary>
        public static bool IsInRange(decimal? c)
        {
            const int lnMaxRange = 10000;
            if (c != null && c >= 0 && c <= lnMaxRange)
                return true;

            return false;
        }


        /// <summary>
        /// Determines whether the specified value lies within the convertible range.
        /// </summary>
        public static bool IsInRange(decimal c)
        {
            const int lnMaxRange = 10000;
            if (c >= 0 && c <= lnMaxRange)
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the specified value lies within the convertible range.
        /// </summary>
        public static bool IsInRange(long c)
        {
            const int lnMaxRange = 10000;
            if (c >= 0 && c <= lnMaxRange)
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the specified value lies within the convertible range.
        /// </summary>
        public static bool IsInRange(int c)
        {
            const int lnMaxRange = 10000;
            if (c >= 0 && c <= lnMaxRange)
                return true;

            return false;
        }


        /// <summary>
        /// Converts a valid integer to roman numeral.
        /// </summary>
        public static string To(uint number)
        {
            // Above 10000 an empty string is returned; values over 3999 are written as repeated M,
            // e.g. 5000 gives "MMMMM".
            const int lnMaxRange = 10000;
            if (number > lnMaxRange)
                return string.Empty;

            var roman = new StringBuilder();

            foreach (var item in NumberRomanDictionary)
            {
                while (number >= item.Key)
                {
                    roman.Append(item.Value);
                    number -= item.Key;
                }
            }

            return roman.ToString();
        }

        
        /// <summary>
        /// Converts a roman numeral to integer.
        /// Throws ArgumentException if argument is not a valid numeral.
        /// </summary>
        public static uint From(string roman)
        {
            if (TryParse(roman, out uint result))
                return result;
            throw new ArgumentException("Argument is not a valid roman numeral.");
        }


        /// <summary>
        /// Tries to convert a roman numeral to its integer representation.
        /// Returns false if the argument is not a valid numeral.
        /// </summary>
        public static bool TryParse(string roman, out uint result)
        {

            // Letters are added left to right without checking their order, so non-standard forms
            // like "IIII" or "IC" are accepted: "IC" gives 1 - 2 + 100 = 99.
            result = 0;
            // Null, empty or whitespace-only input fails with result 0.
            if (string.IsNullOrWhiteSpace(roman))
                return false;

            uint previousValue = 0, currentValue;
            char ch, previousChar = '\0';

            for (int i = 0; i < roman.Length; i++)
            {
                ch = char.ToUpper(roman[i]);
                if (RomanNumberDictionary.TryGetValue(ch, out currentValue))
                {
#pragma warning disable 162
                    previousValue = previousChar != '\0' ? RomanNumberDictionary[previousChar] : uint.MinValue;
                    // The previous letter was already added, so subtracting it twice turns it into
                    // a subtraction, e.g. "IX": 1 then 1 - 2 + 10 = 9.
                    if (previousValue != 0 && currentValue > previousValue)
                    {
                        // In roman numbers a smaller digit preceeding a larger digit denotes subtraction.
                        result = result - 2 * previousValue + currentValue;
                    }
                    else
                    {
                        result = result + currentValue;
                    }
                    previousChar = ch;
#pragma warning restore 162
                }
                else
                    return false;
            }

            return true;
        }
        #endregion Methods

    }

}
