/*
 * Parses strings into values of the enum T ignoring case, returning a fallback for empty, overlong
 * or unknown names. Each name that parses is cached, so repeat lookups skip Enum.TryParse;
 * ParsePath feeds each non-blank slash- or backslash-separated segment through Parse.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Shared
{
	public class EnumCache<T> where T : struct
    {
		private readonly Dictionary<string, T> _dictLookup = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        private readonly T _enumMissing;
        private readonly int _maxLength;
        private readonly char[] _acSplit = new[] { '\\', '/' };

        public EnumCache(T enumMissing) : this(enumMissing, 100) { }

        public EnumCache(T enumMissing, int maxLength)
        {
        	_enumMissing = enumMissing;
            _maxLength = maxLength;
        }

        public int MaxLength { get { return _maxLength; } }

        public T Parse(string strName)
        {
            if (string.IsNullOrEmpty(strName)) { return _enumMissing; }
            if (strName.Length > _maxLength) { return _enumMissing; }
            
            T retV = _enumMissing;
            // Case-insensitive keys mean "Red" and "RED" share one entry; names that fail to parse
            // are never stored, so they are retried each call.
            if (!_dictLookup.TryGetValue(strName, out retV))
            {
                if (Enum.TryParse<T>(strName, true, out retV))
                { _dictLookup.Add(strName, retV); }
                else
                { retV = _enumMissing; }
            }

            return retV;
        }

        /// <summary>
        /// Runs lazily as an iterator: the Split, and any failure on a null path, happen only at
        /// first enumeration.
        /// </summary>
        public IEnumerable<T> ParsePath(string strPath)
        {
            var arrParts = strPath.Split(_acSplit);
            for (int intPart = 0; intPart < arrParts.Length; intPart++)
            {
                var strPart = arrParts[intPart].Trim();
                if (!string.IsNullOrEmpty(strPart))
                { yield return Parse(strPart); }
            }
        }
	}
}
