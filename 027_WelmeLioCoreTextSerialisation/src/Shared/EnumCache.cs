/*
 * Parses enum names case-insensitively, caching each successful parse. Empty, null or overlong
 * input gives a caller-chosen missing value. Names that fail to parse are collected so that
 * GetUnkownTags can report them as one comma-separated string. ParsePath applies Parse to each
 * segment of a slash-separated path.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Shared
{
    public class EnumCache <T> where T : struct
    {
        public EnumCache(T enumMissing)
            : this(enumMissing, 100)
        {
        }
        // Variables
        private readonly T _enumMissing;
        private readonly Dictionary<string, T> _dictLookup = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        private readonly char[] _acSplit = {'\\', '/'};
        private readonly int _maxLength;
        /// <summary>
        /// Sorted and deduplicated without regard to case, so "Foo" and "FOO" are reported once.
        /// </summary>
        private readonly SortedSet<string> _setUnknown = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        // Constructor
        public EnumCache(T enumMissing, int maxLength)
        {
            _enumMissing = enumMissing;
            _maxLength = maxLength;
        }
        // Properties
        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
        }
        // Methods
        public T Parse(string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return _enumMissing;
            }
            // Names longer than _maxLength (100 by default) give the missing value without being
            // parsed or recorded as unknown.
            if (strName.Length > _maxLength)
            {
                return _enumMissing;
            }
            T enumValue = _enumMissing;
            if (!_dictLookup.TryGetValue(strName, out enumValue))
            {
                // Enum.TryParse ignores case here and also accepts numeric text, so "7" parses
                // even if no member has the value 7. Only successful parses are cached.
                if (Enum.TryParse(strName, true, out enumValue))
                {
                    _dictLookup.Add(strName, enumValue);
                }
                else
                {
                    enumValue = _enumMissing;
                    _setUnknown.Add(strName);
                }
            }
            return enumValue;
        }
        public string GetUnkownTags()
        {
            return string.Join(", ", _setUnknown);
        }
        public IEnumerable<T> ParsePath(string strPath)
        {
            // Splits on either kind of slash, trims each part and drops empty ones, so "a//b "
            // yields two values. A null path throws.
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
    }
}
