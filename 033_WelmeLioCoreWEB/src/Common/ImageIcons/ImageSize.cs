/*
 * Integer width and height held as a value type, with component-wise addition and subtraction,
 * value equality and culture-formatted text. A default instance and Empty both have zero fields,
 * so they are equal.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace WelmeLio.Core.WEB.Common.ImageIcons
{
    [Serializable()]
    public struct ImageSize
    {
        public static readonly ImageSize Empty = new ImageSize();

        private int _width;

        private int _height;

        public ImageSize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// True only when both dimensions are zero; (0,5) is not empty.
        /// </summary>
        public bool IsEmpty => (_width == 0 && _height == 0);

        public int Width
        { get => _width; set => _width = value; }

        public int Height
        { get => _height; set => _height = value; }

        public static ImageSize operator +(ImageSize sz1, ImageSize sz2) => Add(sz1, sz2);

        public static ImageSize operator -(ImageSize sz1, ImageSize sz2) => Subtract(sz1, sz2);

        public static bool operator ==(ImageSize sz1, ImageSize sz2) => sz1.Width == sz2.Width && sz1.Height == sz2.Height;

        public static bool operator !=(ImageSize sz1, ImageSize sz2) => !(sz1 == sz2);

        public static ImageSize Add(ImageSize sz1, ImageSize sz2) => new ImageSize(sz1.Width + sz2.Width, sz1.Height + sz2.Height);

        /// <summary>
        /// Results may be negative: (2,3) minus (5,1) gives (-3,2).
        /// </summary>
        public static ImageSize Subtract(ImageSize sz1, ImageSize sz2) => new ImageSize(sz1.Width - sz2.Width, sz1.Height - sz2.Height);

        /// <summary>
        /// Uses the same rule as ==, but returns false for null or any non-ImageSize argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ImageSize))
                return false;
            ImageSize size = (ImageSize)obj;
            return size._width == this._width && size._height == this._height;
        }

        /// <summary>
        /// XOR of the dimensions: (2,3) and (3,2) both hash to 1, while equal sizes always share a
        /// hash.
        /// </summary>
        public override int GetHashCode() => this._width ^ this._height;

        /// <summary>
        /// For example {Width=4, Height=7}, with numbers formatted by the current culture.
        /// </summary>
        public override string ToString() => "{Width=" + this._width.ToString(CultureInfo.CurrentCulture) + ", Height=" + this._height.ToString(CultureInfo.CurrentCulture) + "}";
    }
}
