using System;
using System.Linq;

using System.Xml.Serialization;
using System.Runtime.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Serialization.Extensions;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	/// <summary>
	/// This rule removes numbers from the front, end or centre of a string.
	/// </summary>
	/// <remarks>
	/// Created: 04/04/2012.	Last Edit: 04/04/2012.
	/// </remarks>
	public class Rule_NumbersRemove : Rule_Base
	{
		/// <summary>
		/// Chooses what happens to numbers in the middle of the text; the front and end are set by
		/// their own flags.
		/// </summary>
		public enum RemoveCentre {Remove, Collapse, Leave};
		#region Props, Methods, etc.
		#region Variables
		private bool _bRemoveFront = true;
		private bool _bRemoveEnd = true;
		/// <summary>
		/// By default only leading and trailing numbers are removed and numbers in the middle stay.
		/// </summary>
		private RemoveCentre _teAction = RemoveCentre.Leave;
		/// <summary>
		/// Used only when the centre action is Collapse.
		/// </summary>
		private string _strCollapseTo = " ";
		private bool _bIncludeNonChars = true;
		#endregion
		#region Constructor/Destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="Rule_NumbersRemove" /> class.
		/// </summary>
		/// <remarks>
		/// Created: 04/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		public Rule_NumbersRemove ()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the name of the type of this rule.
		/// </summary>
		/// <value>The name of the type.</value>
		[IgnoreDataMemberAttribute]
		public override string TypeName
		{get{return @"Remove Numbers";}}
		public bool RemoveFront
		{
			get{return _bRemoveFront;}
			set
			{
				// Each setter notifies only on a real change, so assigning the same value raises
				// no change notice.
				if (!object.Equals(_bRemoveFront, value))
				{
					_bRemoveFront = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public bool RemoveEnd
		{
			get{return _bRemoveEnd;}
			set
			{
				if (!object.Equals(_bRemoveEnd, value))
				{
					_bRemoveEnd = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public RemoveCentre CentreAction
		{
			get{return _teAction;}
			set
			{
				if (!object.Equals(_teAction, value))
				{
					_teAction = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public string CentreCollapseTo
		{
			get{return _strCollapseTo;}
			set
			{
				// object.Equals compares strings by value, and two nulls count as equal.
				if (!object.Equals(_strCollapseTo, value))
				{
					_strCollapseTo = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public bool IncludeNonChars
		{
			get{return _bIncludeNonChars;}
			set
			{
				if (!object.Equals(_bIncludeNonChars, value))
				{
					_bIncludeNonChars = value;
					this.NotifyRuleChanged();
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates the processor.
		/// </summary>
		/// <returns></returns>
		/// <remarks>
		/// Created: 04/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		protected override Processor_Base CreateProcessor ()
		{
			// A fresh processor copies the rule's settings at creation, so later edits reach only
			// processors made after them.
			return new Processor_NumbersRemove(this);
		}
		#endregion UpTickMethods
		#endregion
	}
}
