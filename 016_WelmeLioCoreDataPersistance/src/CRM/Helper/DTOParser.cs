/*
 * Builds a database Table definition from a .NET type by reflection. The table name is the type
 * name unless a TableAttribute gives a non-empty one. Every public or non-public instance property
 * becomes a FieldRecord unless it carries NotMappedAttribute or its FieldType is still Unknown
 * after the attributes are read. For each property, ProcessType resolves the storage type, and
 * ProcessPropertyAttributes copies data-annotation attributes onto the record and fills one
 * IndexCollection shared across all properties. Nullability and ConfigureDefaults are applied only
 * after all attributes are read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;

using WelmeLio.Core.Data.Model.Attributes;

namespace WelmeLio.Core.Data.CRM.Helper
{
    /// <summary>
    /// Parses user model object to determine db entities.
    /// </summary>
    public class DTOParser
    {
        /// <summary>
        /// Generates database table definition from source type.
        /// </summary>
        /// <param name="typeSource"> Source data model. </param>
        /// <returns> Reconstructed database table. </returns>
        public Table GetTableDefinition(Type typeSource)
        {
            return ProcessType(typeSource);
        }

        /// <summary>
        /// Generates database table definition from source type.
        /// </summary>
        /// <typeparam name="T"> The data model.</typeparam>
        /// <returns> Reconstructed database table. </returns>
        public Table GetTableDefinition<T>()
        {
            return ProcessType(typeof(T));
        }

        private Table ProcessType(Type typeSource)
        {
            string strName;
            Type type;
            Boolean booNull;

            var fields = new List<FieldRecord>();
            FieldRecord field;
            // Stays null until the first IndexAttribute is seen, and is passed by ref so every
            // property adds to the same collection; the Table receives null when no property is
            // indexed.
            IndexCollection indexes = null;

            ProcessObjectAttributes(typeSource, out strName);

            var properties = typeSource.GetProperties(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (PropertyInfo propertyInfo in properties)
            {
                // Reset for each property; true means the declared type is Nullable<T>.
                booNull = true;

                // Returns null for non-Nullable types: an int? property gives int, while a plain
                // int gives null and falls back to the declared type with booNull false.
                type = Nullable.GetUnderlyingType(propertyInfo.PropertyType);

                if (type == null)
                {
                    type = propertyInfo.PropertyType;
                    booNull = false;
                }
                // Enums are stored as Int32; a nullable enum property unwraps to the enum first,
                // so it becomes Int32 with booNull still true.
                if (type.IsEnum)
                    type = typeof(Int32);

                field = new FieldRecord(propertyInfo.Name, type);

                // False only when NotMappedAttribute is found, which drops the property.
                if (ProcessPropertyAttributes(propertyInfo, field, ref indexes))
                {
                    // A property whose type stays Unknown after the attributes are read is
                    // silently skipped. For value types, a plain int stays non-nullable whatever
                    // the attributes say. Reference types keep whatever AllowNull the attributes
                    // left.
                    if (field.FieldType != FieldType.Unknown)
                    {
                        // Applied after the attributes, so a Required or Key on a Nullable<T>
                        // property is kept non-nullable here.
                        if (type.IsValueType)
                            field.AllowNull = booNull && field.AllowNull;

                        // Runs after the attributes and the nullability step, so it sees the
                        // field's final type, size and nullability.
                        field.ConfigureDefaults();

                        fields.Add(field);
                    }
                }
            }

            return new Table(strName, fields, indexes);
        }

        private void ProcessObjectAttributes(Type typeSource, out String strName)
        {
            // The default is the plain type name; inherited attributes are included, and a later
            // non-empty TableAttribute overwrites an earlier one.
            strName = typeSource.Name;

            foreach (var attribute in typeSource.GetCustomAttributes(true))
            {
                if (attribute is TableAttribute)
                {
                    var table = attribute as TableAttribute;

                    if (!String.IsNullOrEmpty(table.Name))
                        strName = table.Name;
                }
            }
        }

        /// <summary>
        /// Applies attributes in the order reflection returns them, so later attributes overwrite
        /// earlier ones on the same record. For example, MaxLength and StringLength both set Size,
        /// and the last one applied wins.
        /// </summary>
        private Boolean ProcessPropertyAttributes(
            PropertyInfo      propertyInfo,
            FieldRecord       fieldRecord,
            ref IndexCollection indexCollection)
        {
            foreach (var attribute in propertyInfo.GetCustomAttributes(true))
            {
                if (attribute is NotMappedAttribute)
                    return false;

                if (attribute is ColumnAttribute)
                {
                    var column = attribute as ColumnAttribute;

                    if (!String.IsNullOrEmpty(column.Name))
                        fieldRecord.Name = column.Name;

                    if (!String.IsNullOrEmpty(column.TypeName))
                        fieldRecord.TypeName = column.TypeName;

                    // Also runs when TypeName is null or empty. Parsing then fails and gives
                    // Unknown, which leaves the existing FieldType in place.
                    var fieldType = ParseTypeName(column.TypeName);

                    if (fieldType != FieldType.Unknown)
                        fieldRecord.FieldType = fieldType;
                }

                if (attribute is DataTypeAttribute)
                {
                    var type = attribute as DataTypeAttribute;

                    // Maps annotation types to column types, with fixed NVarChar sizes for common
                    // string kinds. DataType values not listed leave the record unchanged.
                    switch (type.DataType)
                    {
                        case DataType.CreditCard:
                            fieldRecord.FieldType = FieldType.NVarChar;
                            fieldRecord.Size = 25;
                            break;

                        case DataType.EmailAddress:
                            fieldRecord.FieldType = FieldType.NVarChar;
                            fieldRecord.Size = 255;
                            break;

                        case DataType.Password:
                            fieldRecord.FieldType = FieldType.NVarChar;
                            fieldRecord.Size = 75;
                            break;

                        case DataType.PhoneNumber:
                            fieldRecord.FieldType = FieldType.NVarChar;
                            fieldRecord.Size = 40;
                            break;

                        case DataType.PostalCode:
                            fieldRecord.FieldType = FieldType.NVarChar;
                            fieldRecord.Size = 20;
                            break;

                        case DataType.Url:
                        case DataType.ImageUrl:
                            fieldRecord.FieldType = FieldType.NVarChar;
                            fieldRecord.Size = 512;
                            break;

                        case DataType.Text:
                        case DataType.Html:
                        case DataType.MultilineText:
                            fieldRecord.FieldType = FieldType.Text;
                            break;

                        case DataType.Currency:
                            fieldRecord.FieldType = FieldType.Money;
                            break;

                        case DataType.Date:
                            fieldRecord.FieldType = FieldType.Date;
                            break;

                        case DataType.DateTime:
                            fieldRecord.FieldType = FieldType.DateTime;
                            break;

                        // Duration and Time both map to the Time column type.
                        case DataType.Duration:
                            fieldRecord.FieldType = FieldType.Time;
                            break;

                        case DataType.Time:
                            fieldRecord.FieldType = FieldType.Time;
                            break;

                        case DataType.Upload:
                            fieldRecord.FieldType = FieldType.VarBinary;
                            break;

                        case DataType.Custom:
                            // The custom type name is matched against FieldType the same way as a
                            // Column TypeName.
                            var customType = ParseTypeName(type.CustomDataType);

                            if (customType != FieldType.Unknown)
                                fieldRecord.FieldType = customType;
                            break;
                    }
                }

                if (attribute is KeyAttribute)
                {
                    fieldRecord.Key = true;
                    // A key column is forced non-nullable; ProcessType later keeps a Nullable<T>
                    // key non-nullable as well.
                    fieldRecord.AllowNull = false;
                }

                if (attribute is IndexAttribute)
                {
                    // Created lazily on the first indexed property.
                    if (indexCollection == null)
                        indexCollection = new IndexCollection();

                    var key = attribute as IndexAttribute;

                    var index = indexCollection[key.Name];
                    // Uses the field name as set so far, so a ColumnAttribute applied after this
                    // attribute does not rename the entry.
                    index.AddName(fieldRecord.Name);
                    // Overwritten by each property that names this index, so the last one
                    // processed decides uniqueness.
                    index.Unique = key.Unique;
                }

                if (attribute is DatabaseGeneratedAttribute)
                {
                    // Identity columns start at 1 and step by 1. Auto is set for every
                    // DatabaseGenerated option, including None and Computed.
                    if ((attribute as DatabaseGeneratedAttribute).DatabaseGeneratedOption ==
                        DatabaseGeneratedOption.Identity)
                    {
                        fieldRecord.Identity = true;
                        fieldRecord.IdentitySeed = 1;
                        fieldRecord.IdentityStep = 1;
                    }

                    fieldRecord.Auto = true;
                }

                if (attribute is RequiredAttribute)
                    fieldRecord.AllowNull = false;

                if (attribute is MaxLengthAttribute)
                {
                    var key = attribute as MaxLengthAttribute;

                    // Overwrites any Size set earlier, including a DataType size such as 255 for
                    // EmailAddress.
                    fieldRecord.Size = key.Length;
                }

                if (attribute is StringLengthAttribute)
                {
                    var key = attribute as StringLengthAttribute;

                    fieldRecord.Size = key.MaximumLength;
                }

                if (attribute is NumericAttribute)
                {
                    var key = attribute as NumericAttribute;

                    fieldRecord.NumericPrecision = key.Precision;
                    fieldRecord.NumericScale = key.Scale;
                }

                // Overrides any type chosen by Column or DataType attributes read earlier.
                if (attribute is TimestampAttribute)
                    fieldRecord.FieldType = FieldType.TimeStamp;

                if (attribute is DefaultValueAttribute)
                {
                    var key = attribute as DefaultValueAttribute;

                    // The attribute's value is stored as given, with no conversion to the column
                    // type.
                    fieldRecord.DefaultValue = key.Value;
                }
            }

            return true;
        }

        private FieldType ParseTypeName(String strTypeName)
        {
            // Matching is against FieldType member names and is case-sensitive. Null, empty or
            // unmatched text gives Unknown.
            if (Enum.TryParse(strTypeName, out FieldType fieldType))
                return fieldType;

            return FieldType.Unknown;
        }
    }
}
