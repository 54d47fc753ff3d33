using global::System.Data;
using global::Dapper;

namespace WelmeLio.Core.Data.FactorySqLite.TypeHandler
{
    /// <summary>
    /// Maps .NET string to SQLite Text and handles safely returning strings when the value stored is considered a string type.
    /// </summary>
    class SQLiteStringHandler : SqlMapper.TypeHandler<string>
    {
        public override string Parse(object value)
        {
            if (value is string strVal)
            {
                return strVal;
            }

            // Non-string values such as numbers stored in a text column are converted with
            // ToString; a null value throws here.
            return value.ToString();
        }

        public override void SetValue(IDbDataParameter parameter, string value)
        {
            parameter.Value = value;
        }
    }
}
