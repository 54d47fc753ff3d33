/*
 * Turns schema names and field definitions into SQL text for the current dialect, which it reaches
 * through the data factory on every call. Quoted identifiers are built by wrapping each name in
 * the dialect's entity prefix and suffix, with any suffix character inside the name doubled so
 * that it cannot end the identifier early. CleanName instead rewrites a name into letters, digits
 * and underscores. FieldDefinition assembles a column clause from the type converter's type name,
 * the dialect's size and identity text, and the value formatter for the default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Constants;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Dialect.Common {
	public class FormatterField : IFormatterField {

		#region "Attributes"

		private readonly IDataObjectFactory _dataFactory;

		/// <summary>
		/// These sets hold the characters accepted besides letters at the start of a cleaned name,
		/// and besides letters and digits after it; both hold only the underscore.
		/// </summary>
		private readonly HashSet<char> _setStart;
		private readonly HashSet<char> _setBody;

		#endregion

		#region "Constructors"

		public FormatterField(IDataObjectFactory dataFactory) {
			_dataFactory = dataFactory;
			this._setStart = new HashSet<char> {'_'};
			this._setBody = new HashSet<char> {'_'};
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// Null or empty input gives an empty string, and so does a name with no letter or
		/// underscore at all, such as "123".
		/// </summary>
		public string CleanName(string entityName) {
			var bufferOutput = new StringBuilder();
			if (!string.IsNullOrEmpty(entityName)) {
				this.AppendCleanName(bufferOutput, entityName);
			}
			return bufferOutput.ToString();
		}

		public string ToName(string entityName) {
			return this.ToName(string.Empty, entityName);
		}

		/// <summary>
		/// With prefix '[' and suffix ']', ("sales", "Order") gives [sales].[Order]. An empty
		/// schema gives just [Order], and both empty give an empty string.
		/// </summary>
		public string ToName(string schemaName, string entityName) {
			var bufferOutput = new StringBuilder();
			if (!string.IsNullOrEmpty(schemaName)) {
				bufferOutput.Append(this._dataFactory.Dialect.EntityPrefix);
				this.AppendEscapedName(bufferOutput, schemaName, _dataFactory.Dialect.EntitySuffix);
				bufferOutput.Append(this._dataFactory.Dialect.EntitySuffix);
				bufferOutput.Append(".");
			}
			if (!string.IsNullOrEmpty(entityName)) {
				bufferOutput.Append(this._dataFactory.Dialect.EntityPrefix);
				this.AppendEscapedName(bufferOutput, entityName, _dataFactory.Dialect.EntitySuffix);
				bufferOutput.Append(this._dataFactory.Dialect.EntitySuffix);
			}
			return bufferOutput.ToString();
		}

		/// <summary>
		/// All parts go into one quoted identifier with nothing between them, so ("Order", "Line")
		/// gives [OrderLine], and no parts give [].
		/// </summary>
		public string MakeName(params string[] entityNames) {
			var bufferOutput = new StringBuilder();
			var iCounter = 0;
			bufferOutput.Append(_dataFactory.Dialect.EntityPrefix);
			while (iCounter < entityNames.Length) {
				this.AppendEscapedName(bufferOutput, entityNames[iCounter], _dataFactory.Dialect.EntitySuffix);
				iCounter++;
			}
			bufferOutput.Append(_dataFactory.Dialect.EntitySuffix);

			return bufferOutput.ToString();
		}

		public string FieldDefinition(IField fldField) {
			var bufferOutput = new StringBuilder();
			switch (fldField.FieldType) {
				case FieldType.Char:
				case FieldType.NChar:
					bufferOutput.Append(_dataFactory.TypeConverter.GetTypeName(fldField.FieldType));
					bufferOutput.Append("(");
					// A Char or NChar without a size is written with size 1.
					bufferOutput.Append(fldField.Size ?? 1);
					bufferOutput.Append(")");
					break;
				case FieldType.VarChar:
				case FieldType.NVarChar:
				case FieldType.Binary:
				case FieldType.VarBinary:
					bufferOutput.Append(this._dataFactory.TypeConverter.GetTypeName(fldField.FieldType));
					if (fldField.Size.HasValue) {
						bufferOutput.Append("(");
						bufferOutput.Append(fldField.Size);
						bufferOutput.Append(")");
					} else if(!string.IsNullOrEmpty(this._dataFactory.Dialect.MaxText)) {
						bufferOutput.Append("(");
						bufferOutput.Append(_dataFactory.Dialect.MaxText);
						bufferOutput.Append(")");
					}
					break;
				case FieldType.Decimal:
					bufferOutput.Append(_dataFactory.TypeConverter.GetTypeName(fldField.FieldType));
					// A null precision leaves the bare type name, and a null scale leaves "(precision)".
					if (fldField.NumericPrecision.HasValue) {
						bufferOutput.Append("(");
						bufferOutput.Append(fldField.NumericPrecision);
						if (fldField.NumericScale.HasValue) {
							bufferOutput.Append(",");
							bufferOutput.Append(fldField.NumericScale);
						}
						bufferOutput.Append(")");
					}
					break;
				default:
					bufferOutput.Append(_dataFactory.TypeConverter.GetTypeName(fldField.FieldType));
					break;
			}
			// The parts follow in the order type, identity text, nullability, default; for
			// example, Decimal(10,2) NOT NULL DEFAULT(5).
			if (fldField.Identity) {
				bufferOutput.Append(" ");
				bufferOutput.Append(_dataFactory.Dialect.IdentityExpression(fldField));
			}
			if (fldField.AllowNull) {
				bufferOutput.Append(" NULL");
			} else {
				bufferOutput.Append(" NOT NULL");
			}
			if (fldField.DefaultValue != null) {
				bufferOutput.Append(" DEFAULT(");
				// When TryConvertType succeeds, the value is written as a dialect literal, so
				// "it's" becomes 'it''s'; otherwise the out value is appended as it is.
				if (fldField.TryConvertType(fldField.DefaultValue, out var convertedValue) == ConversionResult.Success) {
					bufferOutput.Append(_dataFactory.FormatterValue.ToValue(convertedValue));
				} else {
					bufferOutput.Append(convertedValue);
				}
				bufferOutput.Append(")");
			}

			return bufferOutput.ToString();
		}

		#endregion

		#region "Helpers"

		/// <summary>
		/// Skips ahead to the first letter or underscore, writing one "_" if anything was skipped.
		/// It then copies letters, digits and underscores and collapses each run of other
		/// characters into a single "_". Tracing "1ab-c d": '1' is skipped, giving "_a", then "b"
		/// is copied, "-" gives "_", "c" is copied, " " gives "_" and "d" is copied, so the result
		/// is "_ab_c_d". A trailing bad character leaves a trailing "_".
		/// </summary>
		private void AppendCleanName(StringBuilder bufferOutput, string strSource) {
			if (string.IsNullOrEmpty(strSource)) {
				return;
			}
			var iCounter = 0;
			char cCharacter;
			var bCounter = true;
			while (iCounter < strSource.Length) {
				cCharacter = strSource[iCounter];
				iCounter++;
				if (this.IsLegalStart(cCharacter)) {
					if (iCounter > 1) {
						bufferOutput.Append("_");
						bCounter = false;
					}
					bufferOutput.Append(cCharacter);
					break;
				}
			}
			while (iCounter < strSource.Length) {
				cCharacter = strSource[iCounter];
				if (this.IsLegalBody(cCharacter)) {
					bufferOutput.Append(cCharacter);
					bCounter = true;
				} else {
					if (bCounter) {
						bufferOutput.Append("_");
					}
					bCounter = false;
				}
				iCounter++;
			}
		}

		/// <summary>
		/// Doubles each escape character, so a]b with suffix ']' becomes a]]b; the prefix character
		/// is not doubled.
		/// </summary>
		private void AppendEscapedName(StringBuilder bufferOutput, string strSource, char cEscape) {
			if (string.IsNullOrEmpty(strSource)) {
				return;
			}
			for (int i = 0; i < strSource.Length; i++) {
				char c = strSource[i];
				if (c == cEscape) {
					bufferOutput.Append(c);
				}
				bufferOutput.Append(c);
			}
		}

		private bool IsLegalStart(char cProcess) {
			if (char.IsLetter(cProcess)) {
				return true;
			}
			if (this._setStart.Contains(cProcess)) {
				return true;
			}
			return false;
		}

		private bool IsLegalBody(char cProcess) {
			if (char.IsLetterOrDigit(cProcess)) {
				return true;
			}
			if (this._setBody.Contains(cProcess)) {
				return true;
			}
			return false;
		}

		#endregion
	}
}
