using System.Collections;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Collections
{

    /// <summary>
    /// Default class used to sort a ListView control by the contents of a column.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        //
        // Private variables
        //
        private int nColumn;
        private bool bInvert;



        /// <summary>
        /// Empty constructor which assumes the first column and normal sort.
        /// </summary>
        public ListViewItemComparer()
            :this(0, false)
        {}

 
        /// <summary>
        /// Constructor which specifies only the column.
        /// </summary>
        /// <param name="nColumn">Column to sort by.</param>
        public ListViewItemComparer(int nColumn)
            : this(nColumn, false)
        {}


        /// <summary>
        /// Construct the sorter.
        /// </summary>
        /// <param name="nColumn">Column to sort by.</param>
        /// <param name="bInvert">True if the sort should be reversed.</param>
        public ListViewItemComparer(int nColumn, bool bInvert)
        {
            this.nColumn = nColumn;
            this.bInvert = bInvert;
        }


        /// <summary>
        /// Gets or sets the column used in the sorting.
        /// </summary>
        public int Column
        {
            get{return(nColumn);}

            set{nColumn = value;}
        }


        /// <summary>
        /// Gets or sets whether or not the sort should be inverted.
        /// </summary>
        public bool Invert
        {
            get{return(bInvert);}

            set{bInvert = value;}
        }


        /// <summary>
        /// Reverse the sorting.
        /// </summary>
        public void Reverse()
        {
            // Calling this on each click of the same column header alternates the direction.
            bInvert = !bInvert;
        }


        /// <summary>
        /// Compare two list items.
        /// </summary>
        /// <param name="x">Left item.</param>
        /// <param name="y">Right item.</param>
        /// <returns>Item compare result.</returns>
        public int Compare(object x, object y)
        {
            // Sub-item text is compared as culture-sensitive, case-sensitive strings, so "10"
            // sorts before "9". The column index must exist in both items, or SubItems throws.
            int nCompResult = string.Compare(((ListViewItem)x).SubItems[nColumn].Text, ((ListViewItem)y).SubItems[nColumn].Text);

            if (false == bInvert)
                return (nCompResult);

            return (nCompResult * -1);
        }
    }
}
