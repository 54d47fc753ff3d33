/*
 * Holds the settings for finding dates and times in text and for replacing, shifting or
 * reformatting them, and builds a Processor_DateTimeReplace from itself. Each setter compares
 * values with Object.Equals and calls NotifyRuleChanged only on a real change, so assigning the
 * current value raises nothing. The two culture settings each keep a name and a CultureInfo in
 * step. The name setter resolves the culture, and only the name is a data member; the CultureInfo
 * properties are marked IgnoreDataMember.
 */
using System;

using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	public class Rule_DateTimeReplace : Rule_Base
	{
		////////////////////////////////////////////////////////////////////////////////

		[IgnoreDataMember]
		public override String TypeName { get { return MatchOnly ? "Find Date/Time" : "Replace Date/Time"; } }

		/// <summary>
		/// Starts at All; the other choices are DateTime alone or Offset alone.
		/// </summary>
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

		/// <summary>
		/// Captured when the rule is constructed, so a new rule starts from the moment it was
		/// created. ActionDateTime starts the same way.
		/// </summary>
		private DateTime _dtMatchDateTime = DateTime.Now;
		public DateTime MatchDateTime
		{
			get { return _dtMatchDateTime; }
			set
			{
				if (!Object.Equals(_dtMatchDateTime, value))
				{
					_dtMatchDateTime = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bMatchIncludeTime = false;
		public Boolean MatchIncludeTime
		{
			get { return _bMatchIncludeTime; }
			set
			{
				if (!Object.Equals(_bMatchIncludeTime, value))
				{
					_bMatchIncludeTime = value;

					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bMatchWholeDateTime = true;
		public Boolean MatchWholeDateTime
		{
			get { return _bMatchWholeDateTime; }
			set
			{
				if (!Object.Equals(_bMatchWholeDateTime, value))
				{
					_bMatchWholeDateTime = value;

					NotifyRuleChanged();
				}
			}
		}

		private String _strMatchRegion = CultureInfo.CurrentCulture.Name;
		public String MatchRegionName
		{
			get { return _strMatchRegion; }
			set
			{
				if (!Object.Equals(_strMatchRegion, value))
				{
					// GetCultureInfo throws on a null or unknown name, and any exception falls
					// back to the current culture. The stored name is then the resolved culture's
					// name, so an unknown name reads back as the current culture's name.
					// NotifyRuleChanged fires even when that resolved name equals the old one,
					// because the comparison used the assigned value.
					try { _ciMatchRegion = CultureInfo.GetCultureInfo(value); }
					catch (Exception) { _ciMatchRegion = CultureInfo.CurrentCulture; }

					_strMatchRegion = _ciMatchRegion.Name;

					NotifyRuleChanged();
				}
			}
		}

		/// <summary>
		/// Starts as the current culture, matching the initial name above, and changes only through
		/// MatchRegionName.
		/// </summary>
		private CultureInfo _ciMatchRegion = CultureInfo.CurrentCulture;
		[IgnoreDataMember]
		public CultureInfo MatchRegion { get { return _ciMatchRegion; } }

		//* Offset.

		private Int32 _intMatchOffset = 0;
		public Int32 MatchOffset
		{
			get { return _intMatchOffset; }
			set
			{
				if (!Object.Equals(_intMatchOffset, value))
				{
					_intMatchOffset = value;
					NotifyRuleChanged();
				}
			}
		}

		private OffsetPosition _opMatchOffsetAnchor = OffsetPosition.Front;
		public OffsetPosition MatchOffsetAnchor
		{
			get { return _opMatchOffsetAnchor; }
			set
			{
				if (!Object.Equals(_opMatchOffsetAnchor, value))
				{
					_opMatchOffsetAnchor = value;
					NotifyRuleChanged();
				}
			}
		}

		//* Replace.

		private ReplaceOperation _roAction;
		/// <summary>
		/// Left at its default, Keep_Match (value 0), until it is set.
		/// </summary>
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

		private DateTime _dtActionDateTime = DateTime.Now;
		public DateTime ActionDateTime
		{
			get { return _dtActionDateTime; }
			set
			{
				if (!Object.Equals(_dtActionDateTime, value))
				{
					_dtActionDateTime = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bActionIncludeTime = false;
		public Boolean ActionIncludeTime
		{
			get { return _bActionIncludeTime; }
			set
			{
				if (!Object.Equals(_bActionIncludeTime, value))
				{
					_bActionIncludeTime = value;

					NotifyRuleChanged();
				}
			}
		}

		private TimeSpan _tsActionTimeSpan = TimeSpan.Zero;
		public TimeSpan ActionTimeSpan
		{
			get { return _tsActionTimeSpan; }
			set
			{
				if (!Object.Equals(_tsActionTimeSpan, value))
				{
					_tsActionTimeSpan = value;
					NotifyRuleChanged();
				}
			}
		}


		private Format _fmtOutput = Format.General_long_time;
		public Format OutputFormat
		{
			get { return _fmtOutput; }
			set
			{
				if (!Object.Equals(_fmtOutput, value))
				{
					_fmtOutput = value;
					NotifyRuleChanged();
				}
			}
		}
		
		/// <summary>
		/// The default custom pattern is a four-digit year, month and day joined by hyphens, then a
		/// 24-hour clock with hours, minutes and seconds separated by dots.
		/// </summary>
		private String _strFormatCustom = "yyyy-MM-dd HH.mm.ss";
		public String FormatCustom 
		{
			get { return _strFormatCustom; }
			set
			{
				if (!Object.Equals(_strFormatCustom, value))
				{
					_strFormatCustom = value;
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
					// Resolves and falls back exactly as MatchRegionName does. An unknown name
					// therefore ends up as the current culture's name, and a change is still
					// notified.
					try { _ciFormatRegion = CultureInfo.GetCultureInfo(value); }
					catch (Exception) { _ciFormatRegion = CultureInfo.CurrentCulture; }

					_strFormatRegion = _ciFormatRegion.Name;

					NotifyRuleChanged();
				}
			}
		}

		private CultureInfo _ciFormatRegion = CultureInfo.CurrentCulture;
		[IgnoreDataMember]
		public CultureInfo FormatRegion { get { return _ciFormatRegion; } }

		////////////////////////////////////////////////////////////////////////////////

		public Rule_DateTimeReplace() { }

		protected override Processor_Base CreateProcessor() { return new Processor_DateTimeReplace(this); }

		////////////////////////////////////////////////////////////////////////////////

		public enum Format
		{
			/// <summary>
			/// Each member has an explicit number, so reordering or inserting members does not
			/// change the values of existing ones. The same holds for the other enums below.
			/// </summary>
			Short_date			= 0,
			Long_date			= 1,
			Short_time			= 2,
			Long_time			= 3,
			General_short_time	= 4,
			General_long_time	= 5,
			Full_short_time		= 6,
			Full_long_time		= 7,
			Month_day			= 8,
			Year_month			= 9,
			Internet			= 10,
			Sortable			= 11,
			Custom				= 12,
		}
		public enum OffsetPosition
		{
			Front		= 0,
			End			= 1,
		}
		public enum ReplaceMatch
		{
			DateTime	= 0,
			Offset		= 1,
			All			= 2,
		}
		public enum ReplaceOperation
		{
			Keep_Match	= 0,
			Replace		= 1,

			Add			= 2,
			Subtract	= 3,
		}
	}
}
