using System.Collections.Generic;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model
{
    /// <summary>
    /// Two pairs are equal when they share a left column ID, or when neither has a left column on
    /// both sides and they share a right column ID.
    /// </summary>
    public class ColumnMapItemEqualityComparer : IEqualityComparer<ColumnMapItem>
    {
        public bool Equals(ColumnMapItem x, ColumnMapItem y)
        {
            if ((x == null) && (y == null))
            {
                return true;
            }
            if (x == null)
            {
                return false;
            }

            if (y == null)
            { 
                return false;
            }
            if ((x.LeftColumn != null) && (y.LeftColumn != null))
            {
                return x.LeftColumn.ID == y.LeftColumn.ID;
            }
            if ((x.RightColumn != null) && (y.RightColumn != null))
            {
                return x.RightColumn.ID == y.RightColumn.ID;
            }
            return false;
        }

        /// <summary>
        /// One hash for every pair: Equals matches on the left ID or else on the right one, which no
        /// hash of the columns can follow, and a listed pair's columns change in place.
        /// </summary>
        public int GetHashCode(ColumnMapItem obj)
        {
            return 17;
        }
    }
}
