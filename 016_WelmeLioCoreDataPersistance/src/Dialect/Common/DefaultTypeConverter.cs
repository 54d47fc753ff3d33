/*
 * Translates between System.Data.DbType and the schema's FieldType in both directions, and works
 * out a column's FieldType from what a provider reports. Reading a DbType never fails, because any
 * value without a case becomes FieldType.Unknown, but writing a FieldType without a case throws.
 * ParseType reads the provider's type number as a DbType first and falls back to the CLR type only
 * when that yields Unknown. Several mappings are many-to-one, so a round trip can change the type:
 * DbType.VarNumeric comes back as DbType.Decimal, and DbType.Object goes out as FixedJSON and
 * returns as DbType.String.
 */
using System;
using System.Data;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Persistance.Dialect.Common {
	public class DefaultTypeConverter : TypeConverter<DbType> {
		public override FieldType ConvertType(DbType ftSource) {
			switch (ftSource) {
				case DbType.AnsiString:
					return FieldType.AnsiString;
				case DbType.AnsiStringFixedLength:
					return FieldType.FixedAnsiString;
				case DbType.String:
					return FieldType.String;
				case DbType.StringFixedLength:
					return FieldType.FixedString;
				case DbType.Binary:
					return FieldType.Binary;
				case DbType.Boolean:
					return FieldType.Boolean;
				case DbType.Guid:
					return FieldType.Guid;
				case DbType.Date:
					return FieldType.Date;
				case DbType.Time:
					return FieldType.Time;
				case DbType.DateTime:
					return FieldType.DateTime;
				case DbType.DateTime2:
					return FieldType.DateTime2;
				case DbType.DateTimeOffset:
					return FieldType.DateTimeOffset;
				case DbType.Currency:
					return FieldType.Money;
				case DbType.Decimal:
					return FieldType.Decimal;
				case DbType.Single:
					return FieldType.Single;
				case DbType.Double:
					return FieldType.Double;
				// VarNumeric shares FieldType.Decimal with DbType.Decimal, so converting it back
				// yields DbType.Decimal.
				case DbType.VarNumeric:
					return FieldType.Decimal;
				case DbType.SByte:
					return FieldType.Int8;
				case DbType.Int16:
					return FieldType.Int16;
				case DbType.Int32:
					return FieldType.Int32;
				case DbType.Int64:
					return FieldType.Int64;
				case DbType.Byte:
					return FieldType.UInt8;
				case DbType.UInt16:
					return FieldType.UInt16;
				case DbType.UInt32:
					return FieldType.UInt32;
				case DbType.UInt64:
					return FieldType.UInt64;
				// Object values are read as FixedJSON, which the reverse mapping writes as
				// DbType.String.
				case DbType.Object:
					return FieldType.FixedJSON;
				default:
					return FieldType.Unknown;
			}
		}
		public override DbType ConvertType(FieldType ftSource) {
			switch (ftSource) {
				case FieldType.FixedAnsiString:
					return DbType.AnsiStringFixedLength;
				case FieldType.FixedString:
					return DbType.StringFixedLength;
				case FieldType.AnsiString:
					return DbType.AnsiString;
				case FieldType.String:
					return DbType.String;
				// Both JSON kinds are sent as DbType.String, so the fixed and variable forms can
				// no longer be told apart once converted.
				case FieldType.FixedJSON:
					return DbType.String;
				case FieldType.JSON:
					return DbType.String;
				case FieldType.FixedBinary:
					return DbType.Binary;
				case FieldType.Binary:
					return DbType.Binary;
				case FieldType.BLOB:
					return DbType.Binary;
				case FieldType.Boolean:
					return DbType.Boolean;
				case FieldType.Guid:
					return DbType.Guid;
				case FieldType.Date:
					return DbType.Date;
				case FieldType.Time:
					return DbType.Time;
				// Timestamp and DateTime both map to DbType.DateTime, and FixedTime shares
				// DbType.DateTime2 with DateTime2.
				case FieldType.Timestamp:
					return DbType.DateTime;
				case FieldType.DateTime:
					return DbType.DateTime;
				case FieldType.DateTime2:
					return DbType.DateTime2;
				case FieldType.FixedTime:
					return DbType.DateTime2;
				case FieldType.DateTimeOffset:
					return DbType.DateTimeOffset;
				case FieldType.Money:
					return DbType.Currency;
				case FieldType.FixedMoney:
					return DbType.Currency;
				case FieldType.Decimal:
					return DbType.Decimal;
				case FieldType.Single:
					return DbType.Single;
				case FieldType.Double:
					return DbType.Double;
				case FieldType.Int8:
					return DbType.SByte;
				case FieldType.Int16:
					return DbType.Int16;
				case FieldType.Int32:
					return DbType.Int32;
				case FieldType.Int64:
					return DbType.Int64;
				case FieldType.UInt8:
					return DbType.Byte;
				case FieldType.UInt16:
					return DbType.UInt16;
				case FieldType.UInt32:
					return DbType.UInt32;
				case FieldType.UInt64:
					return DbType.UInt64;
				// Unknown and any other FieldType without a case, Char and NVarChar among them,
				// throw here, so GetTypeName fails for them too.
				default:
					throw new ArgumentOutOfRangeException("No mapping for field type '" + ftSource.ToString() + "'.");
			}
		}
		public override FieldType ParseType(Type dataType, int providerType, string dataTypeName) {
			FieldType result = FieldType.Unknown;
			// The provider number is read as a DbType only when it equals a defined member. For
			// example, 11 is DbType.Int32 and gives Int32, while a number outside the enum, or 25
			// (DbType.Xml, which has no case above), leaves Unknown.
			if (Enum.IsDefined(typeof(DbType), providerType)) {
				result = this.ConvertType((DbType)providerType);
			}
			// Unknown from either cause is resolved from the CLR type instead.
			if (result == FieldType.Unknown) {
				result = dataType.TypeToFieldType();
			}
			return result;
		}
	}
}
