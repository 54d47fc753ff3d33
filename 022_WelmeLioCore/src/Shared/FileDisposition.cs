namespace WelmeLio.Core.Shared;

/// <summary>
/// Disposition of Downloaded Files
/// </summary>
public enum FileDisposition
{
    /// <summary>
    /// The primary media type is "application".
    /// </summary>
    application,
    /// <summary>
    /// The primary media type is "audio".
    /// </summary>
    audio,
    /// <summary>
    /// The primary media type is "drawing".
    /// </summary>
    drawing,
    /// <summary>
    /// The primary media type is "image".
    /// </summary>
    image,
    /// <summary>
    /// The primary media type is "message".
    /// </summary>
    message,
    /// <summary>
    /// The primary media type is "model".
    /// </summary>
    model,
    /// <summary>
    /// The primary media type is "multipart".
    /// </summary>
    multipart,
    /// <summary>
    /// The primary media type is "text".
    /// </summary>
    text,
    /// <summary>
    /// The primary media type is "video".
    /// </summary>
    video,
    /// <summary>
    /// Unknown File Type
    /// </summary>
    unknown
}
