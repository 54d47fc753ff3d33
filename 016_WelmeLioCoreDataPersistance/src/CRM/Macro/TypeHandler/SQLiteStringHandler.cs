/*
 * Reads any column value as a string, converting non-string values such as integers with ToString,
 * and writes strings unchanged.
 */
using Dapper;
using System.Data;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro.TypeHandler
{
	class SQLiteStringHandler : SqlMapper.TypeHandler<string>
	{
		public override string Parse(object value)
		{
			return
					(value is string stringValue)
					? stringValue
					: value.ToString()
				;
		}

		public override void SetValue(IDbDataParameter parameter, string value)
		{
			parameter.Value = value;
		}
	}
}
