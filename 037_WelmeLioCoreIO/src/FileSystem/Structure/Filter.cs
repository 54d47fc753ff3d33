using System;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    /// <summary>
    /// A filter item that determines if the provided data matches a user-supplied expression.
    /// </summary>
    public class Filter : ICloneable, IComparable
    {
        // Member Variables
        private readonly String _strExpression;
        /// <summary>
        /// Zero means not yet computed; it is reset to zero whenever the owner changes.
        /// </summary>
        private int _nWeighting;
        private FilterCollection _fcOwner;

        /// <summary>
        /// Initializes a new filter.
        /// </summary>
        /// <param name="strExpression">The wildcard expression of the filter.</param>
        public Filter(String strExpression)
        {
            _strExpression = strExpression;
            UpdateWeighting();
        }

        #region ICloneable
        /// <summary>
        /// Creates a clone object of the current instance.
        /// </summary>
        /// <returns>A new object reference that is a copy of the current instance.</returns>
        public object Clone()
        {
            // The clone has no owner, so its Accept is true until it is added to a collection.
            return (new Filter(_strExpression) { _nWeighting = this._nWeighting });
        }
        #endregion ICloneable

        #region Properties
        /// <summary>
        /// Returns the expression defined for this filter.
        /// </summary>
        public String Expression
        {
            get
            {
                return (_strExpression);
            }
        }

        /// <summary>
        /// Returns true if a match should cause the item be accepted; otherwise false.
        /// </summary>
        public bool Accept
        {
            get
            {
                // If this filter is orphaned then we'll accept.  Someone asking
                // asking directly ought to know not to orphan filters.
                return(_fcOwner == null || _fcOwner._Accept);
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Determines if the provided file name is a match.
        /// </summary>
        /// <param name="strFileName">The file name to test.</param>
        /// <returns>True if the <paramref name="strFileName"/> is a match.</returns>
        public bool IsMatch(String strFileName)
        {
            // The match ignores case.
            return(strFileName.IsWildcardMatch(_strExpression, true));
        }
        #endregion Methods

        #region IComparable
        /// <summary>
        /// Used to sort filters.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Lower weightings sort first, and reject filters carry negative weights, so rejects
            // come before accepts.
            int nCompare;
            Filter filterCompare = (Filter)obj;

            // Compare weighting.
            nCompare = _nWeighting.CompareTo(filterCompare._nWeighting);
            if (nCompare == 0)
            {
                // Break ties with expression comparison.
                nCompare = String.CompareOrdinal(_strExpression, filterCompare.Expression);
            }
            return(nCompare);
        }
        #endregion IComparable

        #region Internal Interface
        internal FilterCollection _Owner
        {
            get
            {
                return (_fcOwner);
            }
            set
            {
                if (_fcOwner != value)
                { 
                    // Only the weighting is reset here; it is worked out again only when
                    // UpdateWeighting runs.
                    _nWeighting = 0;    // Ensures reworking weighting is performed.
                }
                _fcOwner = value;
                UpdateWeighting();
            }
        }
        #endregion Internal Interface

        #region Private Interface
        private void UpdateWeighting()
        {
            // This runs from the constructor, where there is no owner yet, so Accept is true and
            // the weight comes out positive.
            if (_nWeighting == 0)
            {
                // Calculat the weighting.
                char[] arrExpression = _strExpression.ToCharArray();
                int nWildCards = 0;
                int nDots = 0;

                for (int nScan = 0; nScan < arrExpression.Length; nScan++)
                {
                    if (arrExpression[nScan] == '*')
                    {
                        nWildCards++;
                    }
                    if (arrExpression[nScan] == '.')
                    {
                        nDots++;
                    }
                }

                // A higher share of '*' raises the weight; '.' counts a tenth as much. For example
                // "*.txt" has one star and one dot in five characters: 1/5*100 + 1/5*10 = 22. An
                // empty expression divides zero by zero, which gives NaN, and the cast of NaN to
                // int does not give a usable weight.
                _nWeighting = (int)((float)nWildCards / (float)arrExpression.Length * 100.0 + (float)nDots / (float)arrExpression.Length * 10.0);
                if (!Accept)
                {
                    _nWeighting *= -1;
                }
            }
        }

        private void NotifyCollection()
        {
            if (_fcOwner != null)
            {
                _fcOwner.OnItemChanged(this);
            }
        }
        #endregion Private Interface
    }
}
