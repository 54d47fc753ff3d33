using System;
using System.Collections.Generic;

using WelmeLio.Core.Text.RuleEngine.Interfaces;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine
{
	/// <summary>
	/// This class manages a list of <see cref="Rule_Base" /> objects and makes sure that any changes in the collection are sent to the owning <see cref="RuleSet" />.
	/// </summary>
	/// <remarks>
	/// Created: 03/04/2012.	Last Edit: 15/04/2012.
	/// </remarks>
	public class RuleCollection : IEnumerable<Rule_Base>, IRuleContainer
	{
		/// <summary>
		/// The owning set is fixed at construction and receives every add, insert, remove, clear
		/// and change notice.
		/// </summary>
		private readonly RuleSet _rsOwner;
		private readonly List<Rule_Base> _lstrbRules = new List<Rule_Base>();

		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCollection" /> class.
		/// </summary>
		/// <param name="rsOwner">The set to which this collection belongs.</param>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		internal RuleCollection (RuleSet rsOwner)
		{
			_rsOwner = rsOwner;
		}

		#region Props, Methods, etc.
		/// <summary>
		/// Gets the <see cref="RuleSet" /> that owns this collection.
		/// </summary>
		/// <value>The <see cref="RuleSet" /> that owns this collection.</value>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 03/04/2012.
		/// </remarks>
		public RuleSet RuleSet
		{get{return _rsOwner;}}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		public int Count
		{get{return _lstrbRules.Count;}}

		/// <summary>
		/// Adds the specified rb new.
		/// </summary>
		/// <param name="rbNew">The rb new.</param>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 03/04/2012.
		/// </remarks>
		public void Add (Rule_Base rbNew)
		{// Add the rule to our list, set the owner of the new rule.
			// Ownership is set before the rule is stored, so a change raised by the rule reaches
			// this collection.
			rbNew.SetOwner(this);
			_lstrbRules.Add(rbNew);

			// The index passed is that of the new rule, which is the last one after an add.
			_rsOwner.OnRuleAdded(_lstrbRules.Count-1);
		}

		/// <summary>
		/// Inserts the specified int position.
		/// </summary>
		/// <param name="intPosition">The int position.</param>
		/// <param name="rbNew">The rb new.</param>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 03/04/2012.
		/// </remarks>
		public void Insert (int intPosition, Rule_Base rbNew)
		{// Add the rule to our list, set the owner of the new rule.
			rbNew.SetOwner(this);
			_lstrbRules.Insert(intPosition, rbNew);

			// An out-of-range position throws from the list after ownership is already set, and no
			// notice is sent.
			_rsOwner.OnRuleAdded(intPosition);
		}

		/// <summary>
		/// Removes At the specified int position.
		/// </summary>
		/// <param name="intPosition">The int position.</param>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 03/04/2012.
		/// </remarks>
		public void RemoveAt (int intPosition)
		{// Remove the rule and send off messages.
			Rule_Base rbRule = _lstrbRules[intPosition];
			// The removing notice goes out while the rule is still in the list at that index, so
			// handlers can still read it.
			_rsOwner.OnRuleRemoving(intPosition);

			// Ownership is cleared first so the detached rule sends no more change notices here.
			rbRule.SetOwner(null);
			_lstrbRules.RemoveAt(intPosition);

			_rsOwner.OnRuleRemoved(intPosition);
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 03/04/2012.
		/// </remarks>
		public void Clear ()
		{// Send off the cleaning message.
			// Clearing sends one pair of notices for the whole list, not one per rule.
			_rsOwner.OnRulesClearing();

			// Clear all our rules, and remove ownership of them.
			Rule_Base rbRule;
			for (int i=0; i<_lstrbRules.Count; i++)
			{
				rbRule = _lstrbRules[i];
				rbRule.SetOwner(null);
			}
			_lstrbRules.Clear();

			_rsOwner.OnRulesCleared();
		}
		#endregion

		#region IEnumerable<Rule_Base> Members
		/// <summary>
		/// Gets the specified int index.
		/// </summary>
		/// <value>The <see cref="Rule_Base"/> at the specified index.</value>
		/// <param name="intIndex">Index of the int.</param>
		/// <returns></returns>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 03/04/2012.
		/// </remarks>
		public Rule_Base this[int intIndex]
		{get{return _lstrbRules[intIndex];}}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<Rule_Base> GetEnumerator ()
		{
			return _lstrbRules.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return _lstrbRules.GetEnumerator();
		}
		#endregion

		#region IRuleContainer Members
		/// <summary>
		/// If a <see cref="Rule_Base" /> states that it has changed, then we need to notify the parent <see cref="RuleSet" />.
		/// </summary>
		/// <param name="rbRule">The rb rule.</param>
		/// <remarks>
		/// Created: 03/04/2012.	Last Edit: 04/04/2012.
		/// </remarks>
		void IRuleContainer.RuleHasChanged (Rule_Base rbRule)
		{
			// IndexOf returns -1 if the rule is not in this list, and that value is passed on to
			// the set.
			_rsOwner.OnRuleChanged(_lstrbRules.IndexOf(rbRule));
		}
		#endregion
	}
}
