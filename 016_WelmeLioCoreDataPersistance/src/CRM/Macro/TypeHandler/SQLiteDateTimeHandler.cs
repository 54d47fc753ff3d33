/*
 * Maps SQLite date values to DateTime for Dapper, accepting native DateTime values, Unix seconds
 * stored as integers, and text. Parse throws when TryGetDateTime rejects a value, and SetValue
 * passes DateTime parameters through unchanged.
 */
using Dapper;
using System;
using System.Data;
using System.Globalization;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro.TypeHandler
{
	class SQLiteDateTimeHandler : SqlMapper.TypeHandler<DateTime>
	{
		// Unix epoch start time
		static readonly DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		public override DateTime Parse(object value)
		{
			if (!TryGetDateTime(value, out DateTime dateTimeValue))
			{
				throw new InvalidOperationException($"Unable to parse value '{value}' as DateTime");
			}
			return dateTimeValue;
		}

		public override void SetValue(IDbDataParameter parameter, DateTime value)
		{
			parameter.Value = value;
		}

		bool TryGetDateTime(object value, out DateTime dateTimeValue)
		{
			dateTimeValue = default;

			if (value is DateTime dateTimeValueData)
			{
				dateTimeValue = dateTimeValueData;
				return true;
			}

			if (value is long longValue)
			{
				// Integer values count as seconds from the Unix epoch; 86400 gives one day after
				// it, with Kind Unspecified because unixOrigin has no kind.
				dateTimeValue = unixOrigin.AddSeconds(longValue);
				return true;
			}

			if (value is string stringValue)
			{
				// Date text is tried first, so a numeric string reaches the Unix-seconds branch
				// only when it is not readable as a date.
				if (DateTime.TryParse(stringValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
				{
					return true;
				}

				if (long.TryParse(stringValue, out long longValueData))
				{
					dateTimeValue = unixOrigin.AddSeconds(longValueData);
					return true;
				}

				// A decimal string such as "2.5" raises an exception here instead of returning
				// false.
				if (float.TryParse(stringValue, out float floatValue))
				{
					throw new InvalidOperationException("Unsupported Sqlite datetime type, REAL.");
				}
			}

			return false;
		}
	}
}
