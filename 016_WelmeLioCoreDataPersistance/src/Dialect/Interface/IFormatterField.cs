/*
 * Formats entity and schema names for SQL, cleaning, qualifying and combining them, and renders a
 * field's column definition.
 */
using WelmeLio.Core.Data.Schema.Interfaces;

namespace WelmeLio.Core.Data.Dialect.Interface
{
  public interface IFormatterField
  {
    string CleanName(string entityName);

    string ToName(string entityName);

    string ToName(string schemaName, string entityName);

    string MakeName(params string[] entityNames);

    string FieldDefinition(IField fldField);
  }
}
