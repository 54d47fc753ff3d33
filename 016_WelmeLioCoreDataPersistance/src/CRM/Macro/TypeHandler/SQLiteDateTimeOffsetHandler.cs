/*
 * Reads SQLite date values in the same forms as the DateTime handler, then turns them into
 * DateTimeOffset values in the local zone's base offset. Parameters are written as plain DateTime
 * clock times in that same offset.
 */
using Dapper;
using System;
using System.Data;
using System.Globalization;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro.TypeHandler
{
	class SQLiteDateTimeOffsetHandler : SqlMapper.TypeHandler<DateTimeOffset>
	{
		/// <summary>
		/// BaseUtcOffset is the standard offset without daylight saving, so the same shift applies
		/// all year; it is captured once when the type is first used.
		/// </summary>
		static readonly TimeZoneInfo databaseTimeZone = TimeZoneInfo.Local;
		// Unix epoch start time
		static readonly DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		public override DateTimeOffset Parse(object value)
		{
			if (!TryGetDateTime(value, out DateTime dateTimeValue))
			{
				throw new InvalidOperationException($"Unable to parse value '{value}' as DateTimeOffset");
			}

			var currentUniversalTime = dateTimeValue.ToUniversalTime();

			// Instants at or below the DateTimeOffset minimum collapse to MinValue so that the
			// constructors below never get an out-of-range time. Unspecified values, which include
			// text without a zone and Unix seconds, are labelled with the base offset as they
			// stand. Local or Utc values are first converted to UTC and then shifted to that
			// offset.
			return
					currentUniversalTime <= DateTimeOffset.MinValue.UtcDateTime
					? DateTimeOffset.MinValue
					: dateTimeValue.Kind == DateTimeKind.Unspecified
						? new DateTimeOffset(dateTimeValue, databaseTimeZone.BaseUtcOffset)
						: new DateTimeOffset(currentUniversalTime).ToOffset(databaseTimeZone.BaseUtcOffset)
				;
		}

		/// <summary>
		/// The offset itself is not stored: 12:00 +00:00 with a base offset of +02:00 is written as
		/// 14:00 with Kind Unspecified.
		/// </summary>
		public override void SetValue(IDbDataParameter parameter, DateTimeOffset value) =>
			parameter.Value =
					value
					.ToOffset(databaseTimeZone.BaseUtcOffset)
					.DateTime
				;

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
				dateTimeValue = unixOrigin.AddSeconds(longValue);
				return true;
			}

			if (value is string stringValue)
			{
				if (DateTime.TryParse(stringValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
				{
					return true;
				}

				if (long.TryParse(stringValue, out long longValueData))
				{
					dateTimeValue = unixOrigin.AddSeconds(longValueData);
					return true;
				}

				if (float.TryParse(stringValue, out float floatValue))
				{
					throw new InvalidOperationException("Unsupported Sqlite datetime type, REAL.");
				}
			}

			return false;
		}
	}
}
