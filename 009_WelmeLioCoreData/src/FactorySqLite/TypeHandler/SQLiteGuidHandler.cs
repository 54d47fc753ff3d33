/*
 * Converts SQLite values to Guid for Dapper, accepting native Guids, raw byte arrays and GUID
 * text; anything else makes Parse throw InvalidOperationException.
 */
namespace WelmeLio.Core.Data.FactorySqLite.TypeHandler
{
    using System;
    using System.Data;
    using global::Dapper;

    internal class SQLiteGuidHandler : SqlMapper.TypeHandler<Guid>
    {
        public override Guid Parse(object value)
        {
            if (!TryGetGuid(value, out Guid resultGuid))
                throw new InvalidOperationException(string.Format("Unable to parse value '{0}' as Guid", value));

            return resultGuid;
        }

        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            // Passes the Guid unchanged, leaving its stored form to the provider.
            parameter.Value = value;
        }

        bool TryGetGuid(object value, out Guid guidValue)
        {
            guidValue = default(Guid);

            if (value is Guid guidVal)
            {
                guidValue = guidVal;
                return true;
            }
            else if (value is byte[] bytesVal)
            {
                // The Guid byte constructor needs exactly 16 bytes and throws ArgumentException
                // otherwise, so a blob of any other length fails here instead of returning false.
                guidValue = new Guid(bytesVal);
                return true;
            }
            else if (value is string strVal && Guid.TryParse(strVal, out guidValue))
            {
                return true;
            }

            return false;
        }
    }
}
