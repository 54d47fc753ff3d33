/*
 * Maps the member names of enum T to values through a case-insensitive table filled once in the
 * constructor, returning a fallback for empty or unknown names. Only names in that table match, so
 * numeric strings fall back; ParsePath runs Parse on each non-blank slash- or backslash-separated
 * segment.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Shared
{
    public class EnumLookup<T> where T : struct
    {
		private readonly Dictionary<string, T> _dictLookup = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        private readonly T _enumMissing;
        private readonly char[] _acSplit = new[] { '\\', '/' };

        public EnumLookup(T enumMissing)
        {
        	_enumMissing = enumMissing;
            BuildLookup();
        }

        public T Parse(string strName)
        {
            if (string.IsNullOrEmpty(strName)) { return _enumMissing; }

            T retV = _enumMissing;
            if (_dictLookup.TryGetValue(strName, out retV))
            { return retV; }
            return _enumMissing;
        }

        /// <summary>
        /// Lazy like any iterator: the Split, and a null path's failure, wait until the result is
        /// enumerated.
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

        private void BuildLookup()
        {
            var arrVals = Enum.GetValues(typeof(T)) as T[];
            for (int intDex = 0; intDex < arrVals.Length; intDex++)
            {
                var aVal = arrVals[intDex];
                // ToString gives one name per value, so a member that aliases another's value
                // cannot be found by its own name.
                var strName = aVal.ToString();
                // Enum members sharing one value print the same name, so the entry is set rather
                // than added.
                _dictLookup[strName] = aVal;
            }
            return;
        }
    }
}
