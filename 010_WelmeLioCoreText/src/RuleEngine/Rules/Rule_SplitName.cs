/*
 * Holds the settings for splitting a name on a separator and then swapping, moving, copying or
 * deleting parts of it by position, and builds a Processor_SplitName from itself. Each setter
 * calls NotifyRuleChanged only on a real change.
 */
using System;

using System.Runtime.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	public class Rule_SplitName : Rule_Base
	{
		////////////////////////////////////////////////////////////////////////////////

		[IgnoreDataMember]
		public override String TypeName { get { return "Split Name"; } }

		private String _strSplitOn = "-";
		public String SplitOn
		{
			get { return _strSplitOn; }
			set
			{
				if (!Object.Equals(_strSplitOn, value))
				{
					_strSplitOn = value;
					NotifyRuleChanged();
				}
			}
		}

		/// <summary>
		/// Left at its default, Swap (value 0).
		/// </summary>
		private SplitAction _saAction;
		public SplitAction Action
		{
			get { return _saAction; }
			set
			{
				if (!Object.Equals(_saAction, value))
				{
					_saAction = value;
					NotifyRuleChanged();
				}
			}
		}

		/// <summary>
		/// Position1 starts at 0 and Position2 at 1, and the separator starts as a hyphen.
		/// </summary>
		private Int32 _nPosition1;
		public Int32 Position1
		{
			get { return _nPosition1; }
			set
			{
				if (!Object.Equals(_nPosition1, value))
				{
					_nPosition1 = value;
					NotifyRuleChanged();
				}
			}
		}

		private Int32 _nPosition2 = 1;
		public Int32 Position2
		{
			get { return _nPosition2; }
			set
			{
				if (!Object.Equals(_nPosition2, value))
				{
					_nPosition2 = value;
					NotifyRuleChanged();
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////

		public Rule_SplitName() { }

		protected override Processor_Base CreateProcessor() { return new Processor_SplitName(this); }
		
		////////////////////////////////////////////////////////////////////////////////

		public enum SplitAction
		{
			Swap	= 0,
			Move	= 1,
			Copy	= 2,
			Delete	= 3,
		}
	}
}
