/*
 * Names the image metadata fields a caller can refer to, from date taken and dimensions to camera,
 * exposure, lens and flash settings.
 */
namespace WelmeLio.Core.IO.FileTags
{
	public enum ImageTag
	{
        DateTaken,
        Width,
        Height,
        Orientation,
        ResolutionUnit,
        Artist,
        Description,
        Comment,
        CameraMake,
        CameraModel,
        FStop,
        ExposureTime,
        ISOSpeed,
        ExposureBias,
        SubjectDistance,
        FocalLength,
        MaxAperture,
        MeterMode,
        LightSource,
        FlashMode
	}
}
