/*
 * Represents a span of text as an offset plus a length that is never negative. Spans are ordered
 * first by offset and then by length, and Equals, == and != are all defined through that ordering.
 */
namespace WelmeLio.Core.Text.Serialisation.Collections
{
    public struct TextPosition : System.IComparable<TextPosition>
    {
        private readonly int _intOffset;
        private readonly int _intLength;

        public static TextPosition Empty;
        static TextPosition()
        {
            // The constructor clamps the -1 length to 0, so Empty is offset -1 with length 0.
            Empty = new TextPosition(-1, -1);
        }

        public TextPosition(int intOffset, int intLength)
        {
            _intOffset = intOffset;
            // A negative length is clamped to zero, so FromPositions(8, 5) gives an empty span at
            // offset 8.
            _intLength = intLength > 0 ? intLength : 0;
        }

        public int Offset
        {
            get { return _intOffset; }
        }

        public int Length
        {
            get { return _intLength; }
        }

        public int EndOffset
        {
            get { return _intOffset + _intLength; }
        }

        #region Equality and Comparison members

        public int CompareTo(TextPosition other)
        {
            // Offsets decide the order first. Example: (5,3) against (5,7) has equal offsets, so
            // the lengths give 3 - 7 = -4 and the shorter span sorts first.
            int intCompare = _intOffset - other._intOffset;
            if (intCompare == 0)
                intCompare = _intLength - other._intLength;
            return intCompare;
        }

        public override bool Equals(object obj)
        {
            return (obj is TextPosition && this.CompareTo((TextPosition)obj) == 0);
        }

        public override int GetHashCode()
        {
            // * binds tighter than ^, so this is (87 * offset) XOR length.
            return 87 * _intOffset ^ _intLength;
        }

        public static TextPosition FromPositions(int intOffsetBegin, int intOffsetEnd)
        {
            // End is exclusive: FromPositions(4, 10) gives offset 4, length 6 and EndOffset 10.
            return new TextPosition(intOffsetBegin, intOffsetEnd - intOffsetBegin);
        }

        public static bool operator ==(TextPosition obj1, TextPosition obj2)
        {
            return (obj1.CompareTo(obj2) == 0);
        }

        public static bool operator !=(TextPosition obj1, TextPosition obj2)
        {
            return (obj1.CompareTo(obj2) != 0);
        }

        #endregion Equality and Comparison members
    }
}
