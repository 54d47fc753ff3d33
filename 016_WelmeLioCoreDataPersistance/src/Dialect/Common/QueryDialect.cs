/*
 * Describes one SQL dialect: the characters, prefixes and literal texts that the formatters read,
 * plus the dialect-specific expressions and catalog queries each subclass supplies. The virtual
 * members hold common defaults that a subclass may override.
 */
using WelmeLio.Core.Data.Helper;
using WelmeLio.Core.Data.Schema.Interfaces;

namespace WelmeLio.Core.Data.Dialect.Common {
	public abstract class QueryDialect {

		#region "Properties"

		/// <summary>
		/// FormatterField wraps identifiers in these two characters and doubles EntitySuffix
		/// wherever it appears inside a name.
		/// </summary>
		public abstract char EntityPrefix { get; }
		public abstract char EntitySuffix { get; }

		public abstract string ParameterPrefix { get; }

		public virtual string NullText {
			get { return "NULL"; }
		}

		/// <summary>
		/// An empty value makes FieldDefinition write sized types with no size when none is given.
		/// </summary>
		public virtual string MaxText {
			get { return "MAX"; }
		}

		/// <summary>
		/// Written before and after the hex digits of a binary literal, as in X'0AFF'.
		/// </summary>
		public virtual string BinaryPrefix {
			get { return "X'"; }
		}

		public virtual string BinarySuffix {
			get { return "'"; }
		}

		#endregion

		#region "Formatting"

		public abstract string FormatParameterName(string strName, bool bOriginal);

		public virtual string MakeParameterName(string strNameBase) {
			return this.ParameterPrefix + strNameBase;
		}

		public abstract bool UseIdentityCommand { get; }

		public abstract string IdentityExpression(IField fldIdentity);

		#endregion


		#region "Expressions"

		public abstract string CurrentDateExpression();

		public abstract string IfNullExpression(string strNullTest, string strNullValue);

		public abstract string LengthExpression(string measure);

		#endregion

		#region "Queries"

		public abstract string GetListTableQuery();

		public abstract string GetTableNameQuery(string tableName);

		public abstract string GetRenameTableQuery(string oldName, string newName);

		#endregion
	}
}
