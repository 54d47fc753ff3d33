namespace DataStream.Engine.Types
{
    /// <summary>
    /// Which part of a field is used: all of it, or a length taken from its start or end.
    /// </summary>
    public enum SecondaryFieldTypes
    {
        Full,
        Start,
        End
    }
}
