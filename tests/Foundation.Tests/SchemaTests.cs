/*
 * Tests that a Field built from a FieldRecord maps between a CLR type and a FieldType both ways,
 * and that TryConvertType parses text into the field's type, where an empty value is Required for
 * an integer field but converts to an empty string for an NText field.
 */
using WelmeLio.Core.Data.Schema.Constants;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;
using Xunit;

namespace Foundation.Tests
{
    public class SchemaTests
    {
        [Fact]
        public void FieldRecordMapsClrTypeToFieldTypeAndBack()
        {
            var field = new Field(0, new FieldRecord("Amount", typeof(decimal)));

            Assert.Equal(FieldType.Decimal, field.FieldType);
            Assert.Equal(typeof(decimal), field.DataType);
        }

        [Fact]
        public void TryConvertTypeParsesAndRequiresValues()
        {
            // Both records pass false as third argument, so the different results for "" below
            // come from the field type alone.
            var count = new Field(0, new FieldRecord("Count", FieldType.Integer, false));
            var note = new Field(1, new FieldRecord("Note", FieldType.NText, false));
            object value;

            Assert.Equal(ConversionResult.Success, count.TryConvertType("12", out value));
            // The boxed value must be an Int32 to equal 12; a value of another numeric type would
            // fail.
            Assert.Equal(12, value);
            Assert.Equal(ConversionResult.Required, count.TryConvertType("", out value));
            Assert.Equal(ConversionResult.Success, note.TryConvertType("", out value));
            Assert.Equal(string.Empty, value);
        }
    }
}
