/*
 * Base for converters between a provider type enum T and FieldType. GetTypeName names a field type
 * by the ToString() of its T mapping, so FieldType.Int32 gives "Int32" through DbType.
 */
using System;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Dialect.Common {
	public abstract class TypeConverter<T> : ITypeConverter {

		public abstract FieldType ConvertType(T ftSource);
		public abstract T ConvertType(FieldType ftSource);

		public virtual string GetTypeName(FieldType ftType) {
			return this.ConvertType(ftType).ToString();
		}

		public abstract FieldType ParseType(Type dataType, int providerType, string dataTypeName);
	}
}
