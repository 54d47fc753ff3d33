/*
 * Pairs a source span with a destination span, recording where a run of text in one string lies in
 * another. Both spans are fixed once the map is built. TextPositionMapCollection stores these maps
 * and searches them by either side.
 */
namespace WelmeLio.Core.Text.Serialisation.Collections
{
    public class TextPositionMap
    {
        private readonly TextPosition _txtposSource;
        private readonly TextPosition _txtposDest;

        public TextPositionMap(int intSourceOffset, int intSourceLength, int intDestOffset, int intDestLength)
            : this(new TextPosition(intSourceOffset, intSourceLength), new TextPosition(intDestOffset, intDestLength))
        {
        }

        public TextPositionMap(TextPosition txtposSource, int intDestOffset, int intDestLength)
            : this(txtposSource, new TextPosition(intDestOffset, intDestLength))
        {
        }

        /// <summary>
        /// The other constructors and both FromPositions factories funnel into this one, and the
        /// spans are stored as struct values.
        /// </summary>
        public TextPositionMap(TextPosition txtposSource, TextPosition txtposDest)
        {
            _txtposSource = txtposSource;
            _txtposDest = txtposDest;
        }

        public TextPosition Source
        {
            get { return _txtposSource; }
        }

        public TextPosition Destination
        {
            get { return _txtposDest; }
        }

        public static TextPositionMap FromPositions(TextPosition txtposSource, int intDestBegin, int intDestEnd)
        {
            return new TextPositionMap(txtposSource, TextPosition.FromPositions(intDestBegin, intDestEnd));
        }

        /// <summary>
        /// Begin/end pairs are half-open: FromPositions(0, 3, 10, 15) maps source [0,3) to
        /// destination [10,15).
        /// </summary>
        public static TextPositionMap FromPositions(int intSourceBegin, int intSourceEnd, int intDestBegin, int intDestEnd)
        {
            return new TextPositionMap(TextPosition.FromPositions(intSourceBegin, intSourceEnd),
                TextPosition.FromPositions(intDestBegin, intDestEnd));
        }
    }
}
