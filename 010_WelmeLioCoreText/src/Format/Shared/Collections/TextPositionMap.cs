using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Extensions;

namespace WelmeLio.Core.Text.Format.Shared.Collections;

// Mapping (paired) of two positions, typically from a source and destination string.
public struct TextPosition : IComparable<TextPosition>
{
    // ##### INSTANCE MEMBERS #####
    
    private readonly int _intOffset;           // Offset of this position mapping
    private readonly int _intLength;           // Length of this position mapping


    // ##### CLASS MEMBERS #####
    
    public static TextPosition Empty;

    // ##### CONSTRUCTORS #####
    
    static TextPosition()
    {
        // The marker (-1, -1) is stored as offset -1 with length 0 because of the clamping in the
        // constructor.
        Empty = new TextPosition(-1, -1);
    }

    // Constructor
    public TextPosition(int intOffset, int intLength)
    {
        _intOffset = intOffset;
        // A negative length is clamped to 0, so FromPositions with an end before the begin gives
        // an empty range rather than a negative one.
        _intLength = intLength > 0 ? intLength : 0;
    }

    // ##### INSTANCE PROPERTIES #####

    // Get the character offset of this position mapping
    public int Offset => _intOffset;


    // Get the character length of this position mapping
    public int Length => _intLength;


    // Get the end position (e.g. one char beyond last char)
    public int EndOffset => _intOffset + _intLength;


    // ##### INSTANCE METHODS #####
    
    // Compare this position mapping with the specified position mapping
    public int CompareTo(TextPosition other)
    {
        // Compares by offset first and then by length; subtraction can overflow for values near
        // the int limits.
        var intCompare = _intOffset - other._intOffset;
        return intCompare != 0 ? intCompare : _intLength - other._intLength;
    }
    

    // Check if this position mapping is equal to the specified object
    public override bool Equals(object obj) => 
        obj is TextPosition && CompareTo((TextPosition)obj) == 0;


    // Return the hash code that represent this position mapping instance
    public override int GetHashCode() => (87 * _intOffset) ^ _intLength;


    // ##### CLASS METHODS #####

    // Create a new position mapping from specific positional values.
    public static TextPosition FromPositions(int intOffsetBegin, int intOffsetEnd) => 
        new TextPosition(intOffsetBegin, intOffsetEnd - intOffsetBegin);

           
    // Compare two random position mapping objects
    public static bool operator ==(TextPosition obj1, TextPosition obj2) => obj1.CompareTo(obj2) == 0;


    // Compare two random position mapping objects
    public static bool operator !=(TextPosition obj1, TextPosition obj2) => obj1.CompareTo(obj2) != 0;
}
    
    
// Mapping of source and destination text
public class TextPositionMap
{
    // ##### INSTANCE MEMBERS #####
    
    private readonly TextPosition _txtposSource;    // Text range within source
    private readonly TextPosition _txtposDest;      // Mapped text range within destination


    // ##### CONSTRUCTORS #####
    
    // Constructor
    public TextPositionMap(int intSourceOffset, int intSourceLength, int intDestOffset, int intDestLength) :
        this(new TextPosition(intSourceOffset, intSourceLength), new TextPosition(intDestOffset, intDestLength))
    {
    }

    // Constructor
    public TextPositionMap(TextPosition txtposSource, int intDestOffset, int intDestLength) :
        this(txtposSource, new TextPosition(intDestOffset, intDestLength))
    {
    }
    
    // Constructor
    public TextPositionMap(TextPosition txtposSource, TextPosition txtposDest)
    {
        _txtposSource = txtposSource;
        _txtposDest = txtposDest;
    }


    // ##### INSTANCE PROPERTIES #####

    // Get the source text position
    public TextPosition Source => _txtposSource;


    // Get the destination text position
    public TextPosition Destination => _txtposDest;


    // ##### CLASS METHODS #####

    // Construct a new position map from a source position and destination offsets
    public static TextPositionMap FromPositions(TextPosition txtposSource, int intDestBegin, int intDestEnd) => 
        new TextPositionMap(txtposSource, TextPosition.FromPositions(intDestBegin, intDestEnd));


    // Construct a new position map from source and destination offsets
    public static TextPositionMap FromPositions(int intSourceBegin, int intSourceEnd, int intDestBegin, 
        int intDestEnd) =>
        new TextPositionMap(TextPosition.FromPositions(intSourceBegin, intSourceEnd),
            TextPosition.FromPositions(intDestBegin, intDestEnd));
}

    
// Collections of positional mappings
public class TextPositionMapCollection
{
    // ##### INSTANCE MEMBERS #####
    
    private readonly List<TextPositionMap> _lstTokens = new List<TextPositionMap>();     // List of positional mappings


    // ##### CONSTRUCTORS #####
    
    // Default constructor
    public TextPositionMapCollection()
    {
    }


    // ##### INSTANCE PROPERTIES #####
    
    // Get the number of position mappings in the collection
    public int Count => _lstTokens.Count;


    // Get the specified positional mapping from the collection
    public TextPositionMap this[int intIndex] => _lstTokens[intIndex];


    // ##### INSTANCE METHODS #####
    
    // Add a new position mapping defined from a specific set of source offsets and destination offsets into the collection
    public void AddPositions(TextPosition txtposSource, int intDestBegin, int intDestEnd) =>
        Add(TextPositionMap.FromPositions(txtposSource, intDestBegin, intDestEnd));
    

    // Add a new position mapping defined from a specific set of source and destination offsets into the collection
    public void AddPositions(int intSourceBegin, int intSourceEnd, int intDestBegin, int intDestEnd) =>
        Add(TextPositionMap.FromPositions(intSourceBegin, intSourceEnd, intDestBegin, intDestEnd));


    // Add a new position mapping to collection
    public void Add(TextPositionMap positionMap)
    {
        // Index of the last mapping, or -1 when the collection is empty.
        int intCount = _lstTokens.Count - 1;
        // Mappings must not overlap the previous one in either source or destination; this order
        // lets the binary searches give correct results.
        if (intCount >= 0 && (positionMap.Source.Offset < _lstTokens[intCount].Source.EndOffset ||
                              positionMap.Destination.Offset < _lstTokens[intCount].Destination.EndOffset))
            throw new ArgumentException("The text mappings must be added in ascending order.");
        _lstTokens.Add(positionMap);
    }

    
    // Return a positional mapping that starts at a specific source position
    public TextPositionMap FromSourcePosition(int intPosition)
    {
        // Finds the mapping whose source range holds the position, not only one that starts there;
        // null is returned when no range covers it.
        int intFound = _lstTokens.BinarySearch(map => CompareSource(map, intPosition));
        return intFound >= 0 ? _lstTokens[intFound] : null;
    }


    // Return a positional mapping that starts at a specific destination position
    public TextPositionMap FromDestinationPosition(int intPosition)
    {
        int intFound = _lstTokens.BinarySearch(map => CompareDestination(map, intPosition));
        return intFound >= 0 ? _lstTokens[intFound] : null;
    }
    
    
    // Clear all position mappings from the collection
    public void Clear() => _lstTokens.Clear();


    // ##### SUPPORT METHODS #####
    
    // Compare a positional mapping to a source position
    private int CompareSource(TextPositionMap positionMap, int intPosition)
    {
        // A result of 1 means the target lies before this mapping, so the search moves toward
        // lower indexes.
        if (intPosition < positionMap.Source.Offset)
            return 1;
        return intPosition < positionMap.Source.EndOffset ? 0 : -1;
    }
    

    // Compare a positional mapping to a destination position
    private int CompareDestination(TextPositionMap positionMap, int intPosition)
    {
        if (intPosition < positionMap.Destination.Offset)
            return 1;
        return intPosition < positionMap.Destination.EndOffset ? 0 : -1;
    }
}
