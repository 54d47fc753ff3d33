using global::System.Data;
using global::Dapper;
using System;
using System.Globalization;

namespace WelmeLio.Core.Data.FactorySqLite.TypeHandler
{
    /// <summary>
    /// Maps .NET int to SQLite Integer and converts stored values that are not already an int.
    /// </summary>
    class SQLiteInt32Handler : SqlMapper.TypeHandler<int>
    {
        public override int Parse(object value)
        {
            if (value is int resultInt)
            {
                return resultInt;
            }

            // Covers SQLite integers that arrive as long; a value outside the int range throws
            // OverflowException.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public override void SetValue(IDbDataParameter parameter, int value)
        {
            parameter.Value = value;
        }
    }
}
