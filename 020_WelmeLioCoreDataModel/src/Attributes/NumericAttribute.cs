/*
 * Attribute for one property (AllowMultiple is false) that carries two byte values, precision and
 * scale, each 0 to 255; the only constructor sets both, and both stay writable.
 */
using System;

namespace WelmeLio.Core.Data.Model.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NumericAttribute : Attribute
    {
        public byte Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        public byte Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        private byte _precision;
        private byte _scale;

        public NumericAttribute(byte precision, byte scale)
        {
            _precision = precision;
            _scale = scale;
        }
    }
}
