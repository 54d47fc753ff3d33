using System;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
    public class RuleChangedEventArgs : EventArgs
    {
        #region FIELDS
        /// <summary>
        /// -1 is the index when the event was made without one.
        /// </summary>
        private int _intIndex = -1;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleChangedEventArgs"/> class.
        /// </summary>
        internal RuleChangedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleChangedEventArgs"/> class.
        /// </summary>
        /// <param name="intIndex">The index.</param>
        internal RuleChangedEventArgs(int intIndex)
        {
            this._intIndex = intIndex;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get
            {
                return this._intIndex;
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Lets the same args object be reused with a new index.
        /// </summary>
        internal void SetState(int intIndex)
        {
            this._intIndex = intIndex;
        }
        #endregion
    }
}
