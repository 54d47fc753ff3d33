namespace WelmeLio.Core.Constant;

/// <summary>
/// KB Boundry Constants
/// </summary>
public static class SizeBoundry
{
    /// <summary>
    /// 1 KiloByte in Bytes
    /// </summary>
    public const int KilaByte = 1024;

    /// <summary>
    /// 1 MegaByte in Bytes
    /// </summary>
    public const int MegaByte = 1024 * 1024;

    /// <summary>
    /// 1 GigaByte in Bytes
    /// </summary>
    public const int GigaByte = 1024 * 1024 * 1024;
}

/// <summary>
/// KB Boundry Constants
/// </summary>
public static class SizeBoundryF
{
    /// <summary>
    /// 1 KiloByte in Bytes
    /// </summary>
    public const float KilaByte = 1024;

    /// <summary>
    /// 1 MegaByte in Bytes
    /// </summary>
    public const float MegaByte = 1024 * 1024;

    /// <summary>
    /// 1 GigaByte in Bytes
    /// </summary>
    public const float GigaByte = 1024 * 1024 * 1024;
}
