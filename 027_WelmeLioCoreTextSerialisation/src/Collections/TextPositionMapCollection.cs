/*
 * Holds an append-only list of source-to-destination span mappings and finds the mapping that
 * covers a given offset on either side. Add requires each new mapping to start at or after the end
 * of the previous one on both sides, which keeps the list sorted for the binary searches in
 * FromSourcePosition and FromDestinationPosition. A lookup returns the mapping whose half-open
 * span contains the offset, or null when no span contains it.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Extensions;

namespace WelmeLio.Core.Text.Serialisation.Collections
{
    public class TextPositionMapCollection
    {
        private readonly List<TextPositionMap> _lstTokens = new List<TextPositionMap>();

        public TextPositionMapCollection()
        {
        }

        public int Count
        {
            get { return _lstTokens.Count; }
        }

        public TextPositionMap this[int intIndex]
        {
            get { return _lstTokens[intIndex]; }
        }

        public void AddPositions(TextPosition txtposSource, int intDestBegin, int intDestEnd)
        {
            Add(TextPositionMap.FromPositions(txtposSource, intDestBegin, intDestEnd));
        }

        public void AddPositions(int intSourceBegin, int intSourceEnd, int intDestBegin, int intDestEnd)
        {
            Add(TextPositionMap.FromPositions(intSourceBegin, intSourceEnd, intDestBegin, intDestEnd));
        }

        public void Add(TextPositionMap positionMap)
        {
            // Only the last entry is checked; because every earlier add passed the same check, the
            // list stays ascending and non-overlapping on both sides. Example: with last source
            // [0,5), a new source offset of 4 throws and 5 is accepted.
            int intCount = _lstTokens.Count - 1;
            if (intCount >= 0)
            {
                TextPositionMap positionLast = _lstTokens[intCount];

                if (positionMap.Source.Offset < positionLast.Source.EndOffset || positionMap.Destination.Offset < positionLast.Destination.EndOffset)
                    throw new ArgumentException("The text mappings must be added in ascending order.");
            }

            _lstTokens.Add(positionMap);
        }

        public TextPositionMap FromSourcePosition(int intPosition)
        {
            // The BinarySearch extension ignores its probe item and passes each list element to
            // CompareSource; a non-negative index means a span containing the position was found.
            int intFoundIndex = _lstTokens.BinarySearch(map => CompareSource(map, intPosition));
            if (intFoundIndex >= 0)
                return _lstTokens[intFoundIndex];
            return null;
        }

        public TextPositionMap FromDestinationPosition(int intPosition)
        {
            int intFoundIndex = _lstTokens.BinarySearch(map => CompareDestination(map, intPosition));
            if (intFoundIndex >= 0)
                return _lstTokens[intFoundIndex];
            return null;
        }

        public void Clear()
        {
            _lstTokens.Clear();
        }

        private int CompareSource(TextPositionMap positionMap, int intPosition)
        {
            // Returns 1 when the span lies after the position and -1 when it ends at or before it,
            // so the search moves toward the covering span. EndOffset is exclusive: for source
            // [2,6), position 6 gives -1. A zero-length span can never return 0, so it is never
            // found.
            if (intPosition < positionMap.Source.Offset)
                return 1;
            if (intPosition >= positionMap.Source.EndOffset)
                return -1;
            return 0;
        }

        private int CompareDestination(TextPositionMap positionMap, int intPosition)
        {
            // Same rule as CompareSource, applied to the destination span.
            if (intPosition < positionMap.Destination.Offset)
                return 1;
            if (intPosition >= positionMap.Destination.EndOffset)
                return -1;
            return 0;
        }
    }
}
