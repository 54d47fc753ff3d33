using System;

using System.Runtime.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Serialization.Extensions;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	/// <summary>
	/// This rule replaces text in a string.
	/// </summary>
	/// <remarks>
	/// Created: 04/04/2012.	Last Edit: 04/04/2012.
	/// </remarks>
	public class Rule_TextReplace : Rule_Base
	{
		#region Props, Methods, etc.
		#region Variables
		private string _strSearchFor = string.Empty;
		/// <summary>
		/// The default replacement is used until set, so a new rule replaces matches with "###".
		/// </summary>
		private string _strReplaceWith = @"###";
		private bool _bMatchCase;
		private bool _bWholeWord;
		private SearchOptions _soOptions;
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="Rule_TextReplace" /> class.
		/// </summary>
		/// <remarks>
		/// Created: 04/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		public Rule_TextReplace ()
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
		{
			get
			{
				// MatchOnly comes from the base class; when set the rule only finds text and is
				// named for that.
				if (this.MatchOnly)
				{
					return "Find Text";
				}
				return @"Replace Text";
			}
		}
		public string SearchFor
		{
			get
			{
				return _strSearchFor;
			}
			set
			{
				if (!object.Equals(_strSearchFor, value))
				{
					_strSearchFor = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public string ReplaceWith
		{
			get
			{
				return _strReplaceWith;
			}
			set
			{
				if (!object.Equals(_strReplaceWith, value))
				{
					_strReplaceWith = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public bool MatchCase
		{
			get{return _bMatchCase;}
			set
			{
				if (!object.Equals(_bMatchCase, value))
				{
					_bMatchCase = value;
					this.NotifyRuleChanged();
				}
			}
		}
		public bool WholeWord
		{
			get{return _bWholeWord;}
			set
			{
				if (!object.Equals(_bWholeWord, value))
				{
					_bWholeWord = value;
					this.NotifyRuleChanged();
				}
			}
		}

		public SearchOptions SearchType
		{
			get{return _soOptions;}
			set
			{
				if (!object.Equals(_soOptions, value))
				{
					_soOptions = value;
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
			return new Processor_TextReplace(this);
		}
		#endregion UpTickMethods
		#endregion
		/// <summary>
		/// Chooses how SearchFor is read: as plain text, a wildcard pattern or a regular
		/// expression.
		/// </summary>
		public enum SearchOptions {Normal, Wildcard, Regular_Expression};
	}
}
