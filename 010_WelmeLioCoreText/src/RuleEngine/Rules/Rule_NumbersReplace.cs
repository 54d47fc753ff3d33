/*
 * Holds the settings for finding numbers in text and replacing or recomputing them, and builds a
 * Processor_NumbersReplace from itself. The find and replace numbers are each kept twice: as the
 * text that was set, and as a Decimal parsed from that text with the FormatRegion culture. Each
 * setter calls NotifyRuleChanged only when Object.Equals reports a real change. Changing
 * FormatRegionName re-parses both texts, so the decimals always follow the current format culture.
 */
using System;

using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	public class Rule_NumbersReplace : Rule_Base
	{
		////////////////////////////////////////////////////////////////////////////////

		[IgnoreDataMember]
		public override String TypeName { get { return MatchOnly ? "Find Numbers" : "Replace Numbers"; } }

		private ReplaceMatch _rmMatch = ReplaceMatch.All;
		public ReplaceMatch Match
		{
			get { return _rmMatch; }
			set
			{
				if (!Object.Equals(_rmMatch, value))
				{
					_rmMatch = value;
					NotifyRuleChanged();
				}
			}
		}

		private String _strNumberFind = String.Empty;
		public String NumberFindName
		{
			get { return _strNumberFind; }
			set
			{
				if (!Object.Equals(_strNumberFind, value))
				{
					_strNumberFind = value;
					// The TryParse result is not checked, so unparseable or null text leaves
					// _decFind at 0. NumberStyles.Number allows thousands separators, so "1,5"
					// parses as 15 under en-US but as 1.5 under de-DE.
					Decimal.TryParse(_strNumberFind, NumberStyles.Number, FormatRegion, out _decFind);
					NotifyRuleChanged();
				}
			}
		}

		/// <summary>
		/// Read-only from outside; only NumberFindName and FormatRegionName write it.
		/// </summary>
		private Decimal _decFind;
		public Decimal NumberFind { get { return _decFind; } }

		private Boolean _bMatchWholeNumber = false;
		public Boolean MatchWholeNumber
		{
			get { return _bMatchWholeNumber; }
			set
			{
				if (!Object.Equals(_bMatchWholeNumber, value))
				{
					_bMatchWholeNumber = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bMatchDecimalNumber = false;
		public Boolean MatchDecimalNumber
		{
			get { return _bMatchDecimalNumber; }
			set
			{
				if (!Object.Equals(_bMatchDecimalNumber, value))
				{
					_bMatchDecimalNumber = value;
					NotifyRuleChanged();
				}
			}
		}
		
		private String _strParseRegion = CultureInfo.CurrentCulture.Name;
		public String ParseRegionName
		{
			get { return _strParseRegion; }
			set
			{
				if (!Object.Equals(_strParseRegion, value))
				{
					// Resolves the culture the same way as the other region setters. A null or
					// unknown name falls back to the current culture, and the stored name is the
					// resolved culture's name.
					try { _ciParseRegion = CultureInfo.GetCultureInfo(value); }
					catch (Exception) { _ciParseRegion = CultureInfo.CurrentCulture; }

					_strParseRegion = _ciParseRegion.Name;

					NotifyRuleChanged();
				}
			}
		}

		private CultureInfo _ciParseRegion = CultureInfo.CurrentCulture;
		[IgnoreDataMember]
		public CultureInfo ParseRegion { get { return _ciParseRegion; } }

		//* Offset.

		private Int32 _intOffset;
		public Int32 Offset
		{
			get { return _intOffset; }
			set
			{
				if (!Object.Equals(_intOffset, value))
				{
					_intOffset = value;
					NotifyRuleChanged();
				}
			}
		}

		private OffsetPosition _opOffsetAnchor;
		public OffsetPosition OffsetAnchor
		{
			get { return _opOffsetAnchor; }
			set
			{
				if (!Object.Equals(_opOffsetAnchor, value))
				{
					_opOffsetAnchor = value;
					NotifyRuleChanged();
				}
			}
		}

		//* Replace.

		private ReplaceOperation _roAction;
		public ReplaceOperation Action
		{
			get { return _roAction; }
			set
			{
				if (!Object.Equals(_roAction, value))
				{
					_roAction = value;
					NotifyRuleChanged();
				}
			}
		}

		private String _strNumberReplace = String.Empty;
		public String NumberReplaceName
		{
			get { return _strNumberReplace; }
			set
			{
				if (!Object.Equals(_strNumberReplace, value))
				{
					_strNumberReplace = value;
					// Parsed the same way as the find number, with the format culture; a failed
					// parse gives 0.
					Decimal.TryParse(_strNumberReplace, NumberStyles.Number, FormatRegion, out _decReplace);
					NotifyRuleChanged();
				}
			}
		}

		private Decimal _decReplace;
		public Decimal NumberReplace { get { return _decReplace; } }
		
		private Int32 _nDigits = 1;
		public Int32 Digits
		{
			get { return _nDigits; }
			set
			{
				if (!Object.Equals(_nDigits, value))
				{
					_nDigits = value;
					NotifyRuleChanged();
				}
			}
		}
		
		private Int32 _nDecimalPlaces = 0;
		public Int32 DecimalPlaces
		{
			get { return _nDecimalPlaces; }
			set
			{
				if (!Object.Equals(_nDecimalPlaces, value))
				{
					_nDecimalPlaces = value;
					NotifyRuleChanged();
				}
			}
		}

		private String _strFormatRegion = CultureInfo.CurrentCulture.Name;
		public String FormatRegionName
		{
			get { return _strFormatRegion; }
			set
			{
				if (!Object.Equals(_strFormatRegion, value))
				{
					// The culture must be replaced before the two TryParse calls, because
					// FormatRegion reads _ciFormatRegion. For example, switching from en-US to
					// de-DE turns a find text of "1,5" from 15 into 1.5.
					try { _ciFormatRegion = CultureInfo.GetCultureInfo(value); }
					catch (Exception) { _ciFormatRegion = CultureInfo.CurrentCulture; }

					_strFormatRegion = _ciFormatRegion.Name;
					Decimal.TryParse(_strNumberFind, NumberStyles.Number, FormatRegion, out _decFind);
					Decimal.TryParse(_strNumberReplace, NumberStyles.Number, FormatRegion, out _decReplace);

					NotifyRuleChanged();
				}
			}
		}

		/// <summary>
		/// Starts as the current culture, matching the initial name above, and changes only through
		/// FormatRegionName.
		/// </summary>
		private CultureInfo _ciFormatRegion = CultureInfo.CurrentCulture;
		[IgnoreDataMember]
		public CultureInfo FormatRegion { get { return _ciFormatRegion; } }

		////////////////////////////////////////////////////////////////////////////////

		public Rule_NumbersReplace() { }

		protected override Processor_Base CreateProcessor() { return new Processor_NumbersReplace(this); }

		////////////////////////////////////////////////////////////////////////////////

		public enum OffsetPosition
		{
			Front	= 0,
			End		= 1,
		}
		public enum ReplaceMatch
		{
			/// <summary>
			/// Each member has an explicit number, so reordering or inserting members does not
			/// change the values of existing ones.
			/// </summary>
			Number	= 0,
			Offset	= 1,
			All		= 2,
		}
		public enum ReplaceOperation
		{
			/// <summary>
			/// Keep_Match is 0, so it is the value an unset Action holds.
			/// </summary>
			Keep_Match	= 0,
			Replace		= 1,

			Add			= 2,
			Subtract	= 3,
			Multiply	= 4,
			Divide		= 5,
		}
	}
}
