/*
 * Converts between FieldType and a provider type name, and parses provider column metadata into a
 * FieldType.
 */
using WelmeLio.Core.Data.Schema.Shared;
using System;

namespace WelmeLio.Core.Data.Dialect.Interface
{
  public interface ITypeConverter
  {
    string GetTypeName(FieldType ftType);
    FieldType ParseType(Type dataType, int providerType, string dataTypeName);
  }
}
