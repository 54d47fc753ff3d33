namespace DataStream.Engine.Constant
{
    /// <summary>
    /// The weight of a message shown to the user.
    /// </summary>
    public enum MessageLevel
    {
        Normal,
        Ok,
        Information,
        Warning,
        Error,
        Critical
    }
}
