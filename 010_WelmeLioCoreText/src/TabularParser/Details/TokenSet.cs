/*
 * Describes a tabular text format with string tokens, which allows multi-character delimiters and
 * record-level open, close and separator tokens, with empty meaning unused. IsFull, IsWrapped and
 * IsSimple classify the format by which tokens are set. Check repairs half-set pairs, and
 * IsMinimum tests the one token a format needs.
 */
namespace WelmeLio.Core.Text.TabularParser.Details
{
	public class TokenSet
	{
		public TokenSet()
		{
		}

		/// <summary>
		/// Copies all eight settings, record and field, so later property changes on the source do
		/// not affect the new set.
		/// </summary>
		public TokenSet(TokenSet tsCopy)
		{
			// Record.
			_recordOpen = tsCopy._recordOpen;
			_recordClose = tsCopy._recordClose;
			_recordSeparate = tsCopy._recordSeparate;
			_recordSeparateNewLine = tsCopy._recordSeparateNewLine;

			// Field.
			_fieldOpen = tsCopy._fieldOpen;
			_fieldClose = tsCopy._fieldClose;
			_fieldSeparate = tsCopy._fieldSeparate;
			_fieldSeparateNewLine = tsCopy._fieldSeparateNewLine;
		}

		#region Record properties

		/// <summary>String token for beginning of a record.</summary>
		public string RecordOpen
		{
			get { return (_recordOpen);}
			set { _recordOpen = value; }
		}

		/// <summary>String token for ending of a record.</summary>
		public string RecordClose
		{
			get { return (_recordClose); }
			set { _recordClose = value; }
		}

		/// <summary>String token for separation of records.</summary>
		public string RecordSeparate
		{
			get { return (_recordSeparate); }
			set { _recordSeparate = value; }
		}

		/// <summary>Flag for new line processing of record separate.</summary>
		public bool RecordSeparateNewLine
		{
			get { return (_recordSeparateNewLine); }
			set { _recordSeparateNewLine = value; }
		}

		#endregion

		#region Field properties

		/// <summary>String token for beginning of a field.</summary>
		public string FieldOpen
		{
			get { return (_fieldOpen); }
			set { _fieldOpen = value; }
		}

		/// <summary>String token for ending of a field.</summary>
		public string FieldClose
		{
			get { return (_fieldClose); }
			set { _fieldClose = value; }
		}

		/// <summary>String token for separation of field.</summary>
		public string FieldSeparate
		{
			get { return (_fieldSeparate); }
			set { _fieldSeparate = value; }
		}

		/// <summary>Flag for new line processing of field separate.</summary>
		public bool FieldSeparateNewLine
		{
			get { return (_fieldSeparateNewLine); }
			set { _fieldSeparateNewLine = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The classifications exclude each other: a full set is never wrapped or simple, and
		/// simple is whatever is neither full nor wrapped.
		/// </summary>
		public bool IsSimple()
		{
			return !IsFull() && !IsWrapped();
		}

		public bool IsWrapped()
		{
			return !IsFull() && !string.IsNullOrEmpty(_fieldOpen) && !string.IsNullOrEmpty(_fieldOpen);
		}

		/// <summary>
		/// Full needs both record open and record close; one alone does not count, so call Check
		/// first to mirror a lone token.
		/// </summary>
		public bool IsFull()
		{
			return !string.IsNullOrEmpty(_recordOpen) && !string.IsNullOrEmpty(_recordClose);
		}

		/// <summary>
		/// Each pair must be both set or both empty, so a lone token is copied to its partner:
		/// FieldClose "\"" with an empty FieldOpen makes both "\"". The record pair and the field
		/// pair are handled separately.
		/// </summary>
		public void Check()
		{
			if (string.IsNullOrEmpty(_recordOpen) != string.IsNullOrEmpty(_recordClose))
			{
				_recordOpen = string.IsNullOrEmpty(_recordOpen) ? _recordClose : _recordOpen;
				_recordClose = _recordOpen;
			}
			if (string.IsNullOrEmpty(_fieldOpen) != string.IsNullOrEmpty(_fieldClose))
			{
				_fieldOpen = string.IsNullOrEmpty(_fieldOpen) ? _fieldClose : _fieldOpen;
				_fieldClose = _fieldOpen;
			}
		}

		public static TokenSet CreateCSV()
		{
			return new TokenSet()
			{
				FieldOpen = "\"",
				FieldClose = "\"",
				FieldSeparate = ",",
				RecordSeparateNewLine = true
			};
		}

		/// <summary>
		/// Only the field separator is required; a null set fails.
		/// </summary>
		public static bool IsMinimum(TokenSet taCheck)
		{
			if (taCheck == null)
				return false;

			// At least one
			return (taCheck.FieldSeparate != string.Empty);
		}

		/// <summary>
		/// Clears every token and both new-line flags, which matches a newly constructed set.
		/// </summary>
		public void Clear()
		{
			_recordOpen =
			_recordClose =
			_recordSeparate = string.Empty;
			_recordSeparateNewLine = false;
			_fieldOpen =
			_fieldClose =
			_fieldSeparate = string.Empty;
			_fieldSeparateNewLine = false;
		}

		#endregion

		#region Private fields

		private bool _fieldSeparateNewLine;
		private bool _recordSeparateNewLine;
		private string _fieldOpen = string.Empty;
		private string _fieldClose = string.Empty;
		private string _fieldSeparate = string.Empty;
		private string _recordOpen = string.Empty;
		private string _recordClose = string.Empty;
		private string _recordSeparate = string.Empty;

		#endregion
	}
}
