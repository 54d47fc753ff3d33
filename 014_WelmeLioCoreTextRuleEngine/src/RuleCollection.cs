using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using WelmeLio.Core.Text.RuleEngine.Rules;
using  WelmeLio.Core.Text.RuleEngine.Interfaces;

namespace WelmeLio.Core.Text.RuleEngine
{
    /// <summary>
    /// RuleCollection. A rule collection.
    /// </summary>
    public class RuleCollection : IEnumerable<Rule_Base>, IRuleContainer
    {
        /// <summary>
        /// Each change to the list goes through the owning rule set, so it can count changes, drop
        /// its cached processor and raise events.
        /// </summary>
        private readonly RuleSet _rsOwner;
        private readonly List<Rule_Base> _lstrbRules = new List<Rule_Base>();

        /// <summary>
        /// Creates a new Rule Collection.
        /// </summary>
        /// <param name="rsOwner"></param>
        internal RuleCollection(RuleSet rsOwner)
        {
            _rsOwner = rsOwner;
        }

        #region Public Properties ***************************** PUBLIC PROPERTIES *******************************************************

        /// <summary>
        /// Gets the rule set that this collection is a part of.
        /// </summary>
        public RuleSet RuleSet
        {
            get
            {
                return _rsOwner;
            }
        }

        /// <summary>
        /// Gets the number of rules in this collection.
        /// </summary>
        public int Count { get { return _lstrbRules.Count; } }

        #endregion

        #region Public Methods ***************************** PUBLIC METHODS *******************************************************

        /// <summary>
        /// Adds a rule to the end of the list.
        /// </summary>
        /// <param name="rbNew">The rule to add to the collection.</param>
        public void Add(Rule_Base rbNew)
        {
            // The owner is set before the rule is added, so a change made from a RuleAdded handler
            // is already reported back to this collection.
            rbNew.SetOwner(this);
            _lstrbRules.Add(rbNew);
            _rsOwner.OnRuleAdded(_lstrbRules.Count - 1);
        }

        /// <summary>
        /// Inserts a rule at a position in the list.
        /// </summary>
        /// <param name="intPosition">The position in the list to insert the rule. 
        /// If the index is equal to the Count, the rule is added
        /// to the end of the collection. If the index is out-of-range, 
        /// an ArgumentOutOfRangeException is thrown.</param>
        /// <param name="rbNew">The rule to insert.</param>
        public void Insert(int intPosition, Rule_Base rbNew)
        {
            rbNew.SetOwner(this);
            _lstrbRules.Insert(intPosition, rbNew);
            _rsOwner.OnRuleAdded(intPosition);
        }

        /// <summary>
        /// Removes the rule at the given position.
        /// </summary>
        /// <param name="intPosition">The position in the list to remove.</param>
        public void RemoveAt(int intPosition)
        {
            // Reading the item first makes an out-of-range index throw before RuleRemoving is
            // raised or the change count moves.
            Rule_Base rbRemove = _lstrbRules[intPosition];

            // RuleRemoving fires while the rule is still in the list at intPosition, and
            // RuleRemoved fires after it is gone, with the same index.
            _rsOwner.OnRuleRemoving(intPosition);

            rbRemove.SetOwner(null);
            _lstrbRules.RemoveAt(intPosition);

            _rsOwner.OnRuleRemoved(intPosition);
        }

        /// <summary>
        /// Removes all rules in the collection.
        /// </summary>
        public void Clear()
        {
            // Clearing raises only RulesClearing and RulesCleared, not one removal event per rule,
            // and adds just one to the change count.
            _rsOwner.OnRulesClearing();

            for (int i = 0; i < _lstrbRules.Count; i++)
            {
                _lstrbRules[i].SetOwner(null);
            }

            _lstrbRules.Clear();

            _rsOwner.OnRulesCleared();
        }

        /// <summary>
        /// The rule at a specified index.
        /// </summary>
        public Rule_Base this[int intIndex]
        {
            get
            {
                return _lstrbRules[intIndex];
            }
        }
        #endregion

        #region IEnumerator Members ***************************** IENUMERATOR IFACE *******************************************************
        public IEnumerator<Rule_Base> GetEnumerator()
        {
            return _lstrbRules.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstrbRules.GetEnumerator();
        }
        #endregion

        #region IRuleContainer Members ***************************** IRULECONTAINER IFACE *******************************************************
        void IRuleContainer.RuleHasChanged(Rule_Base rbRule)
        {
            // IndexOf gives -1 if the rule is not in this list. The rule set counts the change and
            // raises RuleChanged with that index all the same.
            _rsOwner.OnRuleChanged(_lstrbRules.IndexOf(rbRule));
        }
        #endregion
    }
}
