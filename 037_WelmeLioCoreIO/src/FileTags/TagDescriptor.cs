/*
 * Immutable record that pairs a TagID with the TypeCode of its data and a text description; the
 * constructor sets all three fields once and read-only properties expose them.
 */
using System;

namespace WelmeLio.Core.IO.FileTags
{
public class TagDescriptor
{
    private TagID           _tidTagID;
    private TypeCode        _tcDataType;
    private string          _strDescription;

    public TagDescriptor(TagID tidTagID, TypeCode tcDataType, string strDescription)
    {
        _tidTagID = tidTagID;
        _tcDataType = tcDataType;
        _strDescription = strDescription;
    }

    public TagID ID
    {
        get { return _tidTagID; }
    }

    public TypeCode DataType
    {
        get { return _tcDataType; }
    }

    public string Description
    {
        get { return _strDescription; }
    }
}

}
