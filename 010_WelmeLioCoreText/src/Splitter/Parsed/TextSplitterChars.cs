/*
 * Breaks text at any character in a set the caller gives. The set is copied into a HashSet, so
 * duplicates collapse and each lookup is a hash check. The one-argument constructor returns
 * neither break characters nor empty pieces.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    public class TextSplitterChars : TextSplitterBreak
    {
        private readonly HashSet<char> _breakChars;

        public TextSplitterChars(IEnumerable<char> breakChars)
            : base(false, false)
        {
            _breakChars = new HashSet<char>(breakChars);
        }

        public TextSplitterChars(IEnumerable<char> breakChars, bool returnBreakChar, bool returnEmpty)
            : base(returnBreakChar, returnEmpty)
        {
            _breakChars = new HashSet<char>(breakChars);
        }

        protected override bool IsBreak(char charTest)
        {
            return _breakChars.Contains(charTest);
        }

        protected override bool ReturnBreak(char charTest)
        {
            return ReturnBreakChar;
        }
    }
}
