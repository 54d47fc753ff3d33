using System;

using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
	/// <summary>
	/// This class holds the information for when the rule collection changes.
	/// </summary>
	/// <remarks>
	/// Created: 03/04/2012.	Last Edit: 04/04/2012.
	/// </remarks>
	public class RuleChangedEventArgs : EventArgs
	{
		#region Props, Methods, etc.
		#region Parameters
		/// <summary>
		/// -1 means no particular rule, as with the parameterless constructor or a clear.
		/// </summary>
		private int _intIndex = -1;
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Initializes the <see cref="RuleChangedEventArgs" /> class.
		/// </summary>
		/// <remarks>
		/// Created: 04/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		internal RuleChangedEventArgs ()
		{
		}

		internal RuleChangedEventArgs (int intIndex)
		{
			_intIndex = intIndex;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the rule index.
		/// </summary>
		/// <value>The rule index.</value>
		/// <remarks>
		/// Created: 04/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		public int Index
		{get{return _intIndex;}}
		#endregion

		#region Methods
		/// <summary>
		/// Sets the state of the event.
		/// </summary>
		/// <param name="intIndex">Index of the rule.</param>
		/// <remarks>
		/// Created: 04/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		internal void SetState (int intIndex)
		{
			// Lets one instance be reused for another notice by changing its index.
			_intIndex = intIndex;
		}
		#endregion
		#endregion
	}
}
