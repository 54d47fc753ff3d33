/*
 * Maps enum member names to values through a case-insensitive table that is built once, in the
 * constructor, from Enum.GetValues. Any name not in that table gives a caller-chosen missing
 * value. ParsePath applies Parse to each segment of a slash-separated path.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Shared
{
    public class EnumLookup <T> where T : struct
    {
        public EnumLookup(T enumMissing)
        {
            _enumMissing = enumMissing;
            // populate lookup
            BuildLookup();
        }
        // Variables
        private readonly T _enumMissing;
        private readonly Dictionary<string, T> _dictLookup = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        private readonly char[] _acSplit = {'\\', '/'};
        // Methods
        public T Parse(string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return _enumMissing;
            }
            // check lookup
            T enumValue = _enumMissing;
            // Only names in the table match, so numeric text and combined flag names give the
            // missing value.
            if (!_dictLookup.TryGetValue(strName, out enumValue))
            {
                // couldn't be found.
                return _enumMissing;
            }
            return enumValue;
        }
        public IEnumerable<T> ParsePath(string strPath)
        {
            // Splits on either kind of slash, trims each part and drops empty ones; a null path
            // throws.
            string[] astrParts = strPath.Split(_acSplit);
            for (int intPart = 0; intPart < astrParts.Length; intPart++)
            {
                string strPart = astrParts[intPart].Trim();
                if (!string.IsNullOrEmpty(strPart))
                {
                    yield return Parse(strPart);
                }
            }
        }
        // Support functions
        private void BuildLookup()
        {
            // Enum members sharing a numeric value give the same ToString name, so the indexer is
            // used to keep one entry per key.
            foreach (T eValue in (T[]) Enum.GetValues(typeof (T)))
            {
                string strName = eValue.ToString();
                // Only the name that ToString returns is stored, so an alias spelled differently
                // is not in the table and parses as missing.
                _dictLookup[strName] = eValue;
            }
        }
    }
}
