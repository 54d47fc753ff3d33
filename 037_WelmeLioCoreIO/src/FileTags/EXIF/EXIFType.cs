namespace WelmeLio.Core.IO.FileTags.EXIF
{
    /// <summary>
    /// Value types of an EXIF property, numbered as PropertyItem.Type gives them. The Char members
    /// are the 16-bit types and the Int members the 32-bit ones.
    /// </summary>
    public enum EXIFType : short
    {
        UnsignedByte = 1,
        String = 2,
        UnsignedChar = 3,
        UnsignedInt = 4,
        UnsignedRational = 5,
        SignedByte = 6,
        Undefined = 7,
        SignedChar = 8,
        SignedInt = 9,
        SignedRational = 10,
        Float = 11,
        Double = 12
    }
}
