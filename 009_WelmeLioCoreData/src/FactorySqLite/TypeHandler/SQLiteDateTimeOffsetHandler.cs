/*
 * Maps DateTimeOffset to and from plain DateTime values in SQLite for Dapper. Parse decodes the
 * raw value like the DateTime handler, then attaches the local zone's BaseUtcOffset. SetValue
 * shifts to that same offset and drops it, so one fixed offset that ignores daylight saving is
 * used in both directions.
 */
namespace WelmeLio.Core.Data.FactorySqLite.TypeHandler
{
    using System;
    using System.Data;
    using System.Globalization;
    using global::Dapper;


    internal class SQLiteDateTimeOffsetHandler : SqlMapper.TypeHandler<DateTimeOffset>
    {
        // Specification: JavaScript’s Epoch Time and Time Zones
        // http://msdn.microsoft.com/en-us/library/ff743760(v=vs.92).aspx

        static readonly TimeZoneInfo databaseTimeZone = TimeZoneInfo.Local;
        static readonly DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public override DateTimeOffset Parse(object value)
        {
            if (!TryGetDateTime(value, out DateTime dateTimeValue))
                throw new InvalidOperationException(string.Format("Unable to parse value '{0}' as DateTimeOffset", value));

            // The earliest instants map to MinValue here rather than reach the constructors below,
            // where a positive offset could push the UTC value below range.
            if (dateTimeValue.ToUniversalTime() <= DateTimeOffset.MinValue.UtcDateTime)
                return DateTimeOffset.MinValue;

            // Utc or Local kinds fix an instant, so it is re-expressed at the offset: with +01:00,
            // UTC 12:00 becomes 13:00 +01:00.
            if (dateTimeValue.Kind != DateTimeKind.Unspecified)
                return new DateTimeOffset(dateTimeValue.ToUniversalTime()).ToOffset(databaseTimeZone.BaseUtcOffset);

            // Unspecified values, decoded Unix seconds included, are taken as clock time at the
            // offset: 12:00 becomes 12:00 +01:00.
            return new DateTimeOffset(dateTimeValue, databaseTimeZone.BaseUtcOffset);
        }

        public override void SetValue(IDbDataParameter parameter, DateTimeOffset value)
        {
            // With offset +01:00, 12:00 +00:00 is stored as 13:00, which Parse reads back as 13:00
            // +01:00.
            parameter.Value = value.ToOffset(databaseTimeZone.BaseUtcOffset).DateTime;
        }

        bool TryGetDateTime(object value, out DateTime dateTimeValue)
        {
            dateTimeValue = default(DateTime);

            if (value is DateTime dttVal)
            {
                dateTimeValue = dttVal;
                return true;
            }
            else if (value is long lngVal)
            {
                dateTimeValue = unixOrigin.AddSeconds(lngVal);
                return true;
            }
            else if (value is string strVal)
            {
                if (DateTime.TryParse(strVal, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
                    return true;

                if (long.TryParse(strVal, out var result))
                {
                    dateTimeValue = unixOrigin.AddSeconds(result);
                    return true;
                }

                if (float.TryParse(strVal, out var resultDouble))
                {
                    throw new InvalidOperationException("Unsupported Sqlite datetime type, REAL.");
                }
            }

            return false;
        }
    }
}
