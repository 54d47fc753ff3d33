/*
 * Holds the settings for removing whitespace and builds a Processor_SpaceRemove from itself. It
 * covers which kinds of whitespace to drop, which characters to trim from the front and end, and
 * what to do with runs inside the text. Each setter calls NotifyRuleChanged only when
 * Object.Equals reports a real change, so assigning the current value raises nothing.
 */
using System;

using System.Runtime.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	public class Rule_SpaceRemove : Rule_Base
	{
		////////////////////////////////////////////////////////////////////////////////

		[IgnoreDataMember]
		public override String TypeName { get { return "Remove Space"; } }

		/// <summary>
		/// Tabs, line breaks and other whitespace all start enabled for removal.
		/// </summary>
		private Boolean _bRemoveTabs = true;
		public Boolean RemoveTabs
		{
			get { return _bRemoveTabs; }
			set
			{
				if (!Object.Equals(_bRemoveTabs, value))
				{
					_bRemoveTabs = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bRemoveCRNL = true;
		public Boolean RemoveCRNL
		{
			get { return _bRemoveCRNL; }
			set
			{
				if (!Object.Equals(_bRemoveCRNL, value))
				{
					_bRemoveCRNL = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bRemoveOther = true;
		public Boolean RemoveOther
		{
			get { return _bRemoveOther; }
			set
			{
				if (!Object.Equals(_bRemoveOther, value))
				{
					_bRemoveOther = value;
					NotifyRuleChanged();
				}
			}
		}
		
		/// <summary>
		/// Held as a string, so it can name several characters; it defaults to a single space.
		/// </summary>
		private String _strTrim = " ";
		public String TrimCharacters
		{
			get { return _strTrim; }
			set
			{
				if (!Object.Equals(_strTrim, value))
				{
					_strTrim = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bTrimFront = true;
		public Boolean TrimFront
		{
			get { return _bTrimFront; }
			set
			{
				if (!Object.Equals(_bTrimFront, value))
				{
					_bTrimFront = value;
					NotifyRuleChanged();
				}
			}
		}

		private Boolean _bTrimEnd = true;
		public Boolean TrimEnd
		{
			get { return _bTrimEnd; }
			set
			{
				if (!Object.Equals(_bTrimEnd, value))
				{
					_bTrimEnd = value;
					NotifyRuleChanged();
				}
			}
		}
		
		/// <summary>
		/// Defaults to Collapse, with CentreCollapseTo set to a single space.
		/// </summary>
		private TrimCentre _teAction = TrimCentre.Collapse;
		public TrimCentre CentreAction
		{
			get { return _teAction; }
			set
			{
				if (!Object.Equals(_teAction, value))
				{
					_teAction = value;
					NotifyRuleChanged();
				}
			}
		}

		private String _strCollapseTo = " ";
		public String CentreCollapseTo
		{
			get { return _strCollapseTo; }
			set
			{
				if (!Object.Equals(_strCollapseTo, value))
				{
					_strCollapseTo = value;
					NotifyRuleChanged();
				}
			}
		}
		
		////////////////////////////////////////////////////////////////////////////////

		public Rule_SpaceRemove() { }

		protected override Processor_Base CreateProcessor() { return new Processor_SpaceRemove(this); }

		////////////////////////////////////////////////////////////////////////////////

		public enum TrimCentre
		{
			/// <summary>
			/// Remove is 0, so a TrimCentre field left unset would hold Remove; this rule's own
			/// field starts at Collapse instead.
			/// </summary>
			Remove		= 0,
			Collapse	= 1,
			Leave		= 2,
		}
	}
}
