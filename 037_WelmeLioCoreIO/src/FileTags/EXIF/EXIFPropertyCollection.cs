/*
 * Copies every property item of a System.Drawing image whose id is a defined EXIFTagID into a
 * SortedList keyed by tag, so enumeration, positional access and AvailableCodes all follow the
 * tag's numeric order. Lookups work by tag, by position or by case-insensitive tag name. FromFile
 * loads the image, builds the collection and disposes the image, returning null on any failure.
 * That works because the constructor copies the items up front and keeps no reference to the
 * image. The many named string properties all go through FormatSafeString, which returns the
 * property's formatted text or an empty string when the tag is absent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SD = System.Drawing;
using SDI = System.Drawing.Imaging;

namespace WelmeLio.Core.IO.FileTags.EXIF
{
    /// <summary>
    /// Represents a collection of EXIF properties
    /// </summary>
    public class EXIFPropertyCollection
    {
        // Fields...
        private readonly SortedList<EXIFTagID, EXIFProperty> _lstPoperties = null;

        // Initialization...
        public EXIFPropertyCollection(SD.Image imgSource)
        {
            // The list must exist before AddProperties runs; bReset is false because it starts
            // empty.
            _lstPoperties = new SortedList<EXIFTagID, EXIFProperty>();
            AddProperties(imgSource, false);
        }

        public int Count { get { return _lstPoperties.Count; } }
        /// <summary>
        /// SortedList.Keys is a read-only live view in ascending tag order; trying to modify it
        /// throws NotSupportedException.
        /// </summary>
        public IList<EXIFTagID> AvailableCodes { get { return _lstPoperties.Keys; } }
        public EXIFProperty this[EXIFTagID code]
        {
            // Throws KeyNotFoundException for an absent tag; Contains or the named string
            // properties avoid that.
            get { return _lstPoperties[code]; }
        }
        public EXIFProperty this[int index]
        {
            // The index is a position in tag order, not a tag value; out-of-range positions throw
            // ArgumentOutOfRangeException.
            get { return _lstPoperties.Values[index]; }
        }
        
        public EXIFProperty this[string strIndex]
        {
            get
            {
                // Case-insensitive name parse; an unknown name throws ArgumentException and a
                // known but absent tag throws KeyNotFoundException.
                EXIFTagID eCode = (EXIFTagID)Enum.Parse( typeof(EXIFTagID), strIndex, true );
                return _lstPoperties[eCode];
            }
        }

        public bool Contains(EXIFTagID code)
        {
            return _lstPoperties.ContainsKey(code);
        }
        /// <summary>
        /// Turns any parse failure into false, so an unknown name and an absent tag look the same
        /// to the caller.
        /// </summary>
        public bool Contains(string strCode)
        {
            try
            {
                EXIFTagID code = (EXIFTagID)Enum.Parse(typeof(EXIFTagID), strCode, true);
                return Contains(code);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string ToString()
        {
            StringBuilder sbText = new StringBuilder();
            // One line per tag in tag order, made of the tag name, a tab and the formatted value,
            // with CRLF between lines and none at the end.
            for (int nIndex = 0; nIndex < _lstPoperties.Count; nIndex++)
            {
                if (nIndex > 0) sbText.Append("\r\n");
                sbText.Append(_lstPoperties.Keys[nIndex].ToString());
                sbText.Append("\t");
                // Append(object) calls EXIFProperty.ToString, so the special formatting for flash,
                // orientation and other tags applies here.
                sbText.Append(_lstPoperties.Values[nIndex]);
            }
            return sbText.ToString();
        }
        /// <summary>
        /// Only checks whether the name parses, not whether any image holds the tag; Enum.Parse
        /// also accepts numeric strings, so a digit string can return true without naming a defined
        /// member.
        /// </summary>
        public static bool IsCode(string strCode)
        {
            try
            {
                EXIFTagID code = (EXIFTagID)Enum.Parse(typeof(EXIFTagID), strCode, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Any exception, such as a missing file or an unsupported format, returns null. Disposing
        /// in finally releases the file that Image.FromFile keeps open, and it runs after the
        /// constructor has already copied every property.
        /// </summary>
        public static EXIFPropertyCollection FromFile(string strFileName)
        {
            SD.Image img = null;
            try
            {
                img = System.Drawing.Image.FromFile(strFileName); 
                return new EXIFPropertyCollection(img);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (img != null)
                {
                    img.Dispose();
                    img = null;
                }
            }
        }

        /// <summary>
        /// Aperture and ApertureValue read the same tag. Like every named property here, they
        /// return an empty string when the tag is absent instead of throwing.
        /// </summary>
        public string Aperture { get { return this.FormatSafeString(EXIFTagID.ApertureValue); } }
        public string ApertureValue { get { return this.FormatSafeString(EXIFTagID.ApertureValue); } }
        public string BitsPerSample { get { return this.FormatSafeString(EXIFTagID.BitsPerSample); } }
        public string BrightnessValue { get { return this.FormatSafeString(EXIFTagID.BrightnessValue); } }
        public string CFAPattern { get { return this.FormatSafeString(EXIFTagID.CFAPattern); } }
        public string ColorSpace { get { return this.FormatSafeString(EXIFTagID.ColorSpace); } }
        public string ComponentsConfiguration { get { return this.FormatSafeString(EXIFTagID.ComponentsConfiguration); } }
        public string CompressedBitsPerPixel { get { return this.FormatSafeString(EXIFTagID.CompressedBitsPerPixel); } }
        public string Compression { get { return this.FormatSafeString(EXIFTagID.Compression); } }
        public string Copyright { get { return this.FormatSafeString(EXIFTagID.Copyright); } }
        public string DateTime { get { return this.FormatSafeString(EXIFTagID.DateTime); } }
        public string DateTimeDigitized { get { return this.FormatSafeString(EXIFTagID.DateTimeDigitized); } }
        public string DateTimeOriginal { get { return this.FormatSafeString(EXIFTagID.DateTimeOriginal); } }
        public string ExifImageHeight { get { return this.FormatSafeString(EXIFTagID.ExifImageHeight); } }
        public string ExifImageWidth { get { return this.FormatSafeString(EXIFTagID.ExifImageWidth); } }
        public string ExifInteroperabilityOffset { get { return this.FormatSafeString(EXIFTagID.ExifInteroperabilityOffset); } }
        public string ExifOffset { get { return this.FormatSafeString(EXIFTagID.ExifOffset); } }
        public string ExifVersion { get { return this.FormatSafeString(EXIFTagID.ExifVersion); } }
        public string ExposureTime { get { return this.FormatSafeString(EXIFTagID.ExposureTime); } }
        public string ExposureBiasValue { get { return this.FormatSafeString(EXIFTagID.ExposureBiasValue); } }
        public string ExposureIndex { get { return this.FormatSafeString(EXIFTagID.ExposureIndex); } }
        public string ExposureProgram { get { return this.FormatSafeString(EXIFTagID.ExposureProgram); } }
        public string Flash { get { return this.FormatSafeString(EXIFTagID.Flash); } }
        public string FNumber { get { return this.FormatSafeString(EXIFTagID.FNumber); } }
        public string FocalLength { get { return this.FormatSafeString(EXIFTagID.FocalLength); } }
        public string FileSource { get { return this.FormatSafeString(EXIFTagID.FileSource); } }
        public string FlashPixVersion { get { return this.FormatSafeString(EXIFTagID.FlashPixVersion); } }
        public string FocalPlaneResolutionUnit { get { return this.FormatSafeString(EXIFTagID.FocalPlaneResolutionUnit); } }
        public string FocalPlaneXResolution { get { return this.FormatSafeString(EXIFTagID.FocalPlaneXResolution); } }
        public string FocalPlaneYResolution { get { return this.FormatSafeString(EXIFTagID.FocalPlaneYResolution); } }
        public string ISOSpeedRatings { get { return this.FormatSafeString(EXIFTagID.ISOSpeedRatings); } }
        public string ImageDescription { get { return this.FormatSafeString(EXIFTagID.ImageDescription); } }
        public string ImageLength { get { return this.FormatSafeString(EXIFTagID.ImageLength); } }
        public string ImageWidth { get { return this.FormatSafeString(EXIFTagID.ImageWidth); } }
        public string InteroperabilityIndex { get { return this.FormatSafeString(EXIFTagID.InteroperabilityIndex); } }
        public string InteroperabilityVersion { get { return this.FormatSafeString(EXIFTagID.InteroperabilityVersion); } }
        public string JpegIFByteCount { get { return this.FormatSafeString(EXIFTagID.JpegIFByteCount); } }
        public string JpegIFOffset { get { return this.FormatSafeString(EXIFTagID.JpegIFOffset); } }
        public string LightSource { get { return this.FormatSafeString(EXIFTagID.LightSource); } }
        public string MakerNote { get { return this.FormatSafeString(EXIFTagID.MakerNote); } }
        public string Manufacturer { get { return this.FormatSafeString(EXIFTagID.Manufacturer); } }
        public string MaxApertureValue { get { return this.FormatSafeString(EXIFTagID.MaxApertureValue); } }
        public string MeteringMode { get { return this.FormatSafeString(EXIFTagID.MeteringMode); } }
        public string Model { get { return this.FormatSafeString(EXIFTagID.Model); } }
        public string Orientation { get { return this.FormatSafeString(EXIFTagID.Orientation); } }
        public string PhotometricInterpretation { get { return this.FormatSafeString(EXIFTagID.PhotometricInterpretation); } }
        public string PlanarConfiguration { get { return this.FormatSafeString(EXIFTagID.PlanarConfiguration); } }
        public string PrimaryChromaticities { get { return this.FormatSafeString(EXIFTagID.PrimaryChromaticities); } }
        public string ReferenceBlackWhite { get { return this.FormatSafeString(EXIFTagID.ReferenceBlackWhite); } }
        public string RelatedImageFileFormat { get { return this.FormatSafeString(EXIFTagID.RelatedImageFileFormat); } }
        public string RelatedImageLength { get { return this.FormatSafeString(EXIFTagID.RelatedImageLength); } }
        public string RelatedImageWidth { get { return this.FormatSafeString(EXIFTagID.RelatedImageWidth); } }
        public string RelatedSoundFile { get { return this.FormatSafeString(EXIFTagID.RelatedSoundFile); } }
        public string ResolutionUnit { get { return this.FormatSafeString(EXIFTagID.ResolutionUnit); } }
        public string RowsPerStrip { get { return this.FormatSafeString(EXIFTagID.RowsPerStrip); } }
        public string SamplesPerPixel { get { return this.FormatSafeString(EXIFTagID.SamplesPerPixel); } }
        public string SceneType { get { return this.FormatSafeString(EXIFTagID.SceneType); } }
        public string SensingMethod { get { return this.FormatSafeString(EXIFTagID.SensingMethod); } }
        public string ShutterSpeedValue { get { return this.FormatSafeString(EXIFTagID.ShutterSpeedValue); } }
        public string Software { get { return this.FormatSafeString(EXIFTagID.Software); } }
        public string StripByteConunts { get { return this.FormatSafeString(EXIFTagID.StripByteConunts); } }
        public string StripOffsets { get { return this.FormatSafeString(EXIFTagID.StripOffsets); } }
        public string SubjectDistance { get { return this.FormatSafeString(EXIFTagID.SubjectDistance); } }
        public string SubsecTime { get { return this.FormatSafeString(EXIFTagID.SubsecTime); } }
        public string SubsecTimeDigitized { get { return this.FormatSafeString(EXIFTagID.SubsecTimeDigitized); } }
        public string SubsecTimeOriginal { get { return this.FormatSafeString(EXIFTagID.SubsecTimeOriginal); } }
        public string UserComment { get { return this.FormatSafeString(EXIFTagID.UserComment); } }
        public string WhitePoint { get { return this.FormatSafeString(EXIFTagID.WhitePoint); } }
        public string XResolution { get { return this.FormatSafeString(EXIFTagID.XResolution); } }
        public string YCbCrCoefficients { get { return this.FormatSafeString(EXIFTagID.YCbCrCoefficients); } }
        public string YCbCrPositioning { get { return this.FormatSafeString(EXIFTagID.YCbCrPositioning); } }
        public string YCbCrSubSampling { get { return this.FormatSafeString(EXIFTagID.YCbCrSubSampling); } }
        public string YResolution { get { return this.FormatSafeString(EXIFTagID.YResolution); } }

        /// <summary>
        /// Checks Contains before indexing, so an absent tag gives an empty string; a present one
        /// goes through EXIFProperty.ToString, so an exposure time of 1/125 reads "1/125 s".
        /// </summary>
        private string FormatSafeString(EXIFTagID kicItem)
        {
            EXIFProperty prop = this.Contains(kicItem) ? this[kicItem] : null;
            if (prop != null)
                return prop.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException for a tag already in the list, so a second pass
        /// over the same list needs bReset set to true.
        /// </summary>
        private void AddProperties(SD.Image imgSource, bool bReset)
        {
            if (bReset) _lstPoperties.Clear();

            // Ids are listed first and each item is fetched separately; ids outside EXIFTagID are
            // skipped silently, so the EXIFProperty constructor's exception is not reached from
            // here.
            int[] anPropertyIdList = imgSource.PropertyIdList;
            SDI.PropertyItem piCode;
            EXIFProperty propEXIF;

            for (int nIndex = 0; nIndex < anPropertyIdList.Length; nIndex++)
            {
                piCode = imgSource.GetPropertyItem(anPropertyIdList[nIndex]);
                if (Enum.IsDefined(typeof(EXIFTagID), piCode.Id))
                {
                    propEXIF = new EXIFProperty(piCode);
                    _lstPoperties.Add(propEXIF.EXIFCode, propEXIF);
                }
            }
        }
    }
}
