/*
 * Names the audio metadata fields, from title and track to bit rate and length.
 */
namespace WelmeLio.Core.IO.FileTags
{
    public enum AudioTag
    {
        Title,
        Artist,
        Album,
        Track,
        TrackCount,
        Year,
        Genre,
        Comment,
        BitRate,
        Length,
    }
}
