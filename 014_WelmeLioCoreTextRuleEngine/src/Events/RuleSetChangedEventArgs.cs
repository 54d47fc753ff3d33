/*
 * Event data that carries one RuleSet, fixed at construction and read back through Item.
 */
using System;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
    public class RuleSetChangedEventArgs : EventArgs
    {
        #region FIELDS
        private RuleSet _rfUpdate;
        #endregion
        
        #region CONSTRUCTORS
        /// <summary>
        /// The constructor is internal, so only code within this assembly creates these arguments;
        /// the reference is stored as given.
        /// </summary>
        internal RuleSetChangedEventArgs(RuleSet rfUpdate)
        {
            this._rfUpdate = rfUpdate;
        }
        #endregion

        #region PROPERTIES
        public RuleSet Item
        {
            get
            {
                return this._rfUpdate;
            }
        }
        #endregion
    }
}
