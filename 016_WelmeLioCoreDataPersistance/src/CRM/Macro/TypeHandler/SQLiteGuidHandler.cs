/*
 * Maps SQLite Guid values for Dapper, accepting a native Guid, a byte blob or text. Parse throws
 * when none of these forms applies, and parameters are written unchanged.
 */
using Dapper;
using System;
using System.Data;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro.TypeHandler
{
	class SQLiteGuidHandler : SqlMapper.TypeHandler<Guid>
	{
		public override Guid Parse(object value)
		{
			if (!TryGetGuid(value, out Guid guidValue))
			{
				throw new InvalidOperationException($"Unable to parse value '{value}' as Guid");
			}
			return guidValue;
		}

		public override void SetValue(IDbDataParameter parameter, Guid value)
		{
			parameter.Value = value;
		}

		bool TryGetGuid(object value, out Guid guidValue)
		{
			guidValue = default;

			if (value is Guid guidValueData)
			{
				guidValue = guidValueData;
				return true;
			}

			if (value is byte[] bytesValue)
			{
				// The Guid constructor requires exactly 16 bytes and reads them in Guid's own byte
				// layout.
				guidValue = new Guid(bytesValue);
				return true;
			}

			if (value is string stringValue)
			{
				// Unparsable text returns false, which makes Parse throw.
				return Guid.TryParse(stringValue, out guidValue);
			}

			return false;
		}
	}
}
