using System;
using WelmeLio.Core.Data.Schema.Constants;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;
using Xunit;

public class FieldConversionTests
{
    private static Field MakeField(FieldType type, int? size, bool allowNull)
    {
        return new Field(0, new FieldRecord("F", type, size, allowNull));
    }

    [Theory]
    [InlineData(FieldType.NVarChar, 3, false, "abcd", ConversionResult.Truncation, "abc")]
    [InlineData(FieldType.NVarChar, null, false, "", ConversionResult.Success, "")]
    [InlineData(FieldType.Integer, null, false, "", ConversionResult.Required, null)]
    [InlineData(FieldType.Integer, null, false, "12x", ConversionResult.BadCast, null)]
    [InlineData(FieldType.Integer, null, false, 7L, ConversionResult.Success, 7)]
    [InlineData(FieldType.TinyInt, null, false, "200", ConversionResult.BadCast, null)]
    [InlineData(FieldType.UnsignedTinyInt, null, false, "200", ConversionResult.Success, (byte)200)]
    [InlineData(FieldType.Float, null, false, "1E-05", ConversionResult.Success, 1E-05)]
    [InlineData(FieldType.Real, null, false, "1E-05", ConversionResult.Success, 1E-05f)]
    [InlineData(FieldType.Bit, null, false, "2", ConversionResult.Success, true)]
    [InlineData(FieldType.Bit, null, false, "FALSE", ConversionResult.Success, false)]
    [InlineData(FieldType.VarBinary, null, false, "not base64!", ConversionResult.BadCast, null)]
    [InlineData(FieldType.UniqueIdentifier, null, false, "xyz", ConversionResult.BadCast, null)]
    [InlineData(FieldType.DateTime, null, false, 5.5, ConversionResult.BadCast, null)]
    public void TryConvertTypeResults(FieldType type, int? size, bool allowNull, object input, ConversionResult result, object value)
    {
        Assert.Equal(result, MakeField(type, size, allowNull).TryConvertType(input, out var converted));
        Assert.Equal(value, converted);
    }

    [Fact]
    public void EmptyValueOfNullableFieldIsDBNull()
    {
        Assert.Equal(ConversionResult.Success, MakeField(FieldType.Integer, null, true).TryConvertType(null, out var converted));
        Assert.Same(DBNull.Value, converted);
    }

    [Theory]
    [InlineData(typeof(bool))]
    [InlineData(typeof(DateTime))]
    [InlineData(typeof(DateTimeOffset))]
    [InlineData(typeof(TimeSpan))]
    [InlineData(typeof(decimal))]
    [InlineData(typeof(float))]
    [InlineData(typeof(double))]
    [InlineData(typeof(string))]
    [InlineData(typeof(sbyte))]
    [InlineData(typeof(short))]
    [InlineData(typeof(int))]
    [InlineData(typeof(long))]
    [InlineData(typeof(byte))]
    [InlineData(typeof(ushort))]
    [InlineData(typeof(uint))]
    [InlineData(typeof(ulong))]
    [InlineData(typeof(Guid))]
    [InlineData(typeof(byte[]))]
    public void TypeAndFieldTypeMapBothWays(Type type)
    {
        var fieldType = type.TypeToFieldType();
        Assert.Equal(type, fieldType.FieldTypeToType());
        Assert.Equal(FieldExtensions.GetTypeOrientation(type), fieldType.GetFieldOrientation());
    }

    [Theory]
    [InlineData(FieldType.NChar, null, 1, null)]
    [InlineData(FieldType.NVarChar, 0, 250, null)]
    [InlineData(FieldType.VarChar, 40, 40, null)]
    [InlineData(FieldType.Decimal, null, null, 10)]
    public void DefaultsFillOnlyMissingSizes(FieldType type, int? size, int? expectedSize, int? expectedPrecision)
    {
        var record = new FieldRecord("F", type, size);
        record.ConfigureDefaults();
        Assert.Equal(expectedSize, record.Size);
        Assert.Equal(expectedPrecision, record.NumericPrecision);
    }
}
