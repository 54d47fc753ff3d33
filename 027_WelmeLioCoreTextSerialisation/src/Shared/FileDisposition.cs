/*
 * Lowercase content kinds numbered 0 to 9, so default(FileDisposition) is application.
 */
namespace WelmeLio.Core.Text.Serialisation.Shared
{
    public enum FileDisposition
    {
        application = 0,
        audio,
        drawing,
        image,
        message,
        model,
        multipart,
        text,
        video,
        unknown
    }
}
