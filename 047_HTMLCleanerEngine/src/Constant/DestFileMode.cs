namespace HTMLCleaner.Engine.Constant
{
    /// <summary>
    /// How a destination file name is made from the source name: kept as it is, or with the /N
    /// text put before it (MakeClean) or after it (MakeDirty).
    /// </summary>
    public enum DestFileMode
    {
        KeepSame,
        MakeClean,
        MakeDirty
    }
}
