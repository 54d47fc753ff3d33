/*
 * Splits text at any character from a caller-supplied set, using the break-splitting logic of
 * TextSplitterBreak.
 */
using System.Collections.Generic;


namespace WelmeLio.Core.Text.Parsing.Splitter.Parsed
{
    public class TextSplitterChars : TextSplitterBreak
    {
        private readonly HashSet<char> _breakChars;

        /// <summary>
        /// The one-argument form returns neither break characters nor empty pieces. Duplicate
        /// characters in the set collapse in the HashSet, and a null set makes the HashSet
        /// constructor throw ArgumentNullException.
        /// </summary>
        public TextSplitterChars(IEnumerable<char> breakChars) : base(false, false)
        {
            _breakChars = new HashSet<char>(breakChars);
        }
        public TextSplitterChars(IEnumerable<char> breakChars, bool returnBreakChar, bool returnEmpty) : base(returnBreakChar, returnEmpty)
        {
            _breakChars = new HashSet<char>(breakChars);
        }

        protected override bool IsBreak(char charTest)
        {
            return _breakChars.Contains(charTest);
        }

        /// <summary>
        /// Ignores the character, so either every break is returned or none is.
        /// </summary>
        protected override bool ReturnBreak(char charTest)
        {
            return ReturnBreakChar;
        }
    }

}
