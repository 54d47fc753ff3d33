/*
 * Marks a property with a numeric precision and scale, each held as a byte so both lie in 0 to
 * 255; only one may be placed on a property.
 */
using System;

namespace WelmeLio.Core.Data.Model.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NumericAttribute : Attribute
    {
        private byte _precision;
        private byte _scale;

        public NumericAttribute(byte precision, byte scale)
        {
            _precision = precision;
            _scale = scale;
        }

        public byte Precision { get { return _precision; } set { _precision = value; } }
        public byte Scale { get { return _scale; } set { _scale = value; } }
    }

}
