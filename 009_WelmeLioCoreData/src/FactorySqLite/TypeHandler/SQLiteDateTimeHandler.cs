/*
 * Lets Dapper read DateTime columns that SQLite holds as native dates, Unix-second integers or
 * date text, and writes parameters unchanged; SQLiteDataObjectFactory registers it in place of
 * Dapper's default mapping.
 */
namespace WelmeLio.Core.Data.FactorySqLite.TypeHandler
{
    using System;
    using System.Data;
    using System.Globalization;
    using global::Dapper;

    internal class SQLiteDateTimeHandler : SqlMapper.TypeHandler<DateTime>
    {
        public override DateTime Parse(object value)
        {
            if (!TryGetDateTime(value, out DateTime dateTimeValue))
                throw new InvalidOperationException(string.Format("Unable to parse value '{0}' as DateTime", value));

            return dateTimeValue;
        }

        public override void SetValue(IDbDataParameter parameter, DateTime value)
        {
            parameter.Value = value;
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
                // Integers count seconds from 1970-01-01, so 86400 becomes 1970-01-02 00:00:00
                // with Kind Unspecified.
                dateTimeValue = unixOrigin.AddSeconds(lngVal);
                return true;
            }
            else if (value is string strVal)
            {
                if (DateTime.TryParse(strVal, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
                    return true;

                // Tried only after the date parse fails, so digit-only text is read as Unix
                // seconds like the long case.
                if (long.TryParse(strVal, out var result))
                {
                    dateTimeValue = unixOrigin.AddSeconds(result);
                    return true;
                }

                // Other numeric text, such as a fractional value, throws its own exception instead
                // of the generic parse failure.
                if (float.TryParse(strVal, out var resultDouble))
                {
                    throw new InvalidOperationException("Unsupported Sqlite datetime type, REAL.");
                }
            }

            return false;
        }

        static readonly DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    }
}
