/*
 * Holds one font setting: family, size, style, stretch and weight, all as settable properties.
 * Instances are built from defaults, copied from another instance, or given all five values, and
 * UpdateFrom overwrites them in place. Equality and hashing use the same five values, with the
 * family compared by its Source string.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.FontManagment.Model
{
    public class FontInfo
    {
        public FontInfo(String defaultFamily = "Calibri")
        {
            Family = new FontFamily(defaultFamily);
            Size = 11;
            Style = FontStyles.Normal;
            Weight = FontWeights.Normal;
        }

        /// <summary>
        /// Reads every field of the argument, so a null argument throws, unlike UpdateFrom. The
        /// FontFamily reference is shared, not duplicated.
        /// </summary>
        public FontInfo(FontInfo fontInfo)
        {
            Family = fontInfo.Family;
            Size = fontInfo.Size;
            Style = fontInfo.Style;
            Stretch = fontInfo.Stretch;
            Weight = fontInfo.Weight;
        }

        public FontInfo(FontFamily fontFamily, Double size, FontStyle fontStyle, FontStretch fontStretch, FontWeight fontWeight)
        {
            Family = fontFamily;
            Size = size;
            Style = fontStyle;
            Stretch = fontStretch;
            Weight = fontWeight;
        }

        public FontFamily Family { get; set; }
        public Double Size { get; set; }
        public FontStretch Stretch { get; set; }
        public FontStyle Style { get; set; }
        public FontWeight Weight { get; set; }

        public void UpdateFrom(FontInfo fontInfo)
        {
            // A null source leaves every property unchanged.
            if (fontInfo == null) return;

            Family = fontInfo.Family;
            Size = fontInfo.Size;
            Style = fontInfo.Style;
            Stretch = fontInfo.Stretch;
            Weight = fontInfo.Weight;
        }

        /// <summary>
        /// Builds a new FamilyTypeface on each read, so later changes to this object do not affect
        /// one already returned. Family and Size are not carried over.
        /// </summary>
        public FamilyTypeface Typeface => new FamilyTypeface { Stretch = Stretch, Weight = Weight, Style = Style };

        public override bool Equals(object obj)
        {
            // Any object that is not a FontInfo becomes null through the cast and compares
            // unequal.
            return Equals(obj as FontInfo);
        }

        protected bool Equals(FontInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            //The fonts are considered equivalent if their major attributes are the same
            return string.Equals(Family.Source, other.Family.Source)
                && Size.Equals(other.Size)
                && Stretch.Equals(other.Stretch)
                && Style.Equals(other.Style)
                && Weight.Equals(other.Weight);
        }


        /// <summary>
        /// Mixes the same fields that Equals compares, in the same order, so equal instances hash
        /// alike. The unchecked block lets each multiply by 397 wrap around instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Family != null ? Family.Source.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Size.GetHashCode();
                hashCode = (hashCode * 397) ^ Stretch.GetHashCode();
                hashCode = (hashCode * 397) ^ Style.GetHashCode();
                hashCode = (hashCode * 397) ^ Weight.GetHashCode();
                return hashCode;
            }
        }

    }
}
