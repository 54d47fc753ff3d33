using System.Collections.Generic;

namespace WelmeLio.Core.Forms.Collections
{
    // A simple undoredo type class that allows for storing a number of items in a list
    // and can we steeped through back and forth.  An item can be selected.
    class HistoryList
    {
        // Private members
        private readonly List<string> m_lstItems = new List<string>();
        /// <summary>
        /// Stays -1 while the list is empty. Position_Set cannot move it, since clamping to Count -
        /// 1 gives -1.
        /// </summary>
        private int m_nPosition = -1;
        /// <summary>
        /// Trimming runs before the new entry is added, so the list can hold up to 101 entries.
        /// </summary>
        private int m_nSizeLimit = 100;
        private bool m_bUnique;
        private bool m_bAllowAdd = true;


        /// <summary>
        /// Empty constructor
        /// </summary>
        public HistoryList() { }


        /// <summary>
        /// Creates history list that will or will not allow repeated (identical) values.
        /// </summary>
        /// <param name="bUnique">True if only unique entries are allowed.</param>
        public HistoryList(bool bUnique)
        {
            m_bUnique = bUnique;
        }


        /// <summary>
        /// Gets and sets whether items can be added.
        /// </summary>
        public bool AllowAdd
        {
            get { return m_bAllowAdd; }
            set { m_bAllowAdd = value; }
        }

        /// <summary>
        /// Gets the current entry.
        /// </summary>
        public string CurrentEntry
        {
            get
            {
                // Returns an empty string when there is no current entry, never null.
                if (Position_IsValid())
                    return m_lstItems[m_nPosition];
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the number of entries currently in the list.
        /// </summary>
        public int EntryCount { get { return m_lstItems.Count; } }


        /// <summary>
        /// Add a new value to the list.
        /// </summary>
        /// <param name="strNewEntry">New entry value.</param>
        public void AddEntry(string strNewEntry)
        {
            // When adding is turned off the call is silently ignored.
            if (m_bAllowAdd == true)
            {
                // In unique mode an equal earlier entry is removed, so re-adding a value moves it
                // to the end instead of duplicating it.
                if (m_bUnique)
                    m_lstItems.Remove(strNewEntry);

                while (m_lstItems.Count > m_nSizeLimit)
                    m_lstItems.RemoveAt(0);

                m_lstItems.Add(strNewEntry);

                // The new entry always becomes current. Entries after the previous position are
                // kept, not discarded.
                Position_Set(m_lstItems.Count - 1);
            }
        }


        /// <summary>
        /// Determines if the current position is at the first entry.
        /// </summary>
        /// <returns>True if current entry is the first.</returns>
        public bool IsFirst()
        {
            return m_nPosition == 0 && m_lstItems.Count > 0;
        }

        /// <summary>
        /// Determines if the current position is at the last entry.
        /// </summary>
        /// <returns>True if current entry is the last.</returns>
        public bool IsLast()
        {
            return m_nPosition == m_lstItems.Count - 1 && m_lstItems.Count > 0;
        }


        /// <summary>
        /// Move to the next entry in the list (the previous entry when deoing an undo).
        /// </summary>
        /// <returns>True if moved forward.</returns>
        public bool MoveForward()
        {
            return Position_Set(m_nPosition + 1);
        }

        /// <summary>
        /// Move to the previous entry in the list (the next entry when deoing an undo).
        /// </summary>
        /// <returns>True if moved back.</returns>
        public bool MoveBack()
        {
            return Position_Set(m_nPosition - 1);
        }


        /// <summary>
        /// Sets the position of the current entry (will move if position is invalid).
        /// </summary>
        /// <param name="nNewPos">New position.</param>
        /// <returns>True if position changed.</returns>
        private bool Position_Set(int nNewPos)
        {
            // Max runs before Min so that an empty list ends at -1. Example: with 3 items,
            // MoveForward at position 2 clamps back to 2 and returns false.
            nNewPos = System.Math.Max(nNewPos, 0);
            nNewPos = System.Math.Min(nNewPos, m_lstItems.Count - 1);

            if (m_nPosition != nNewPos)
            {
                m_nPosition = nNewPos;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Determines of the current position is valid.
        /// </summary>
        /// <returns>True if the current position is valid for an entry.</returns>
        private bool Position_IsValid()
        {
            return m_nPosition >= 0 && m_nPosition < m_lstItems.Count;
        }
    }
}
