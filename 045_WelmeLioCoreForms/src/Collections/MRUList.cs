using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

// Handles a MRU list stored in a control.  While this list could be easily stored
// locally to a form using generic lists, there are times when a local class would
// also be useful.  It's also useful then going through the ComboBox items list and
// removing non-existing files since the saved list in a control will automatically
// reflect the change and not require the generic list to be saved back.
//
// Further, it's possible to use the built-in save mechanism for Windows Forms which
// could be conveniently saved to application user scope settings.  This was hard to
// do when only save an array of strings.

namespace WelmeLio.Core.Forms.Collections
{
    /// <summary>
    /// The ComboBox's own Items collection is the only store. Entries are strings, newest at index
    /// 0.
    /// </summary>
    public class MRUList
    {
        // Private members
        private readonly ComboBox m_cbUse;

        //
        // The separator sequence to put between the items.
        private const string c_strSeparator = @"%|%";

        // May change this limit if I actually find a case where it's larger.
        private int m_nMaxItems = 15;


        /// <summary>
        /// Gets the combobox this list is using.
        /// </summary>
        public ComboBox ComboBox { get { return m_cbUse; } }


        /// <summary>
        /// Gets and sets the maximum number of entries this combobox should hold.
        /// Setting a number to short will automatically remove entries.
        /// </summary>
        public int MaxItems
        {
            get { return m_nMaxItems; }
            
            set
            {
                // Clamped to 5..100, e.g. 3 becomes 5 and 500 becomes 100. Existing items are not
                // trimmed here; the new limit applies at the next store or load.
                m_nMaxItems = value;
                m_nMaxItems = System.Math.Max(m_nMaxItems, 5);
                m_nMaxItems = System.Math.Min(m_nMaxItems, 100);
            }
        }



        /// <summary>
        /// Initial constructor.
        /// </summary>
        /// <param name="cbUse">Combobox item to use for the mru list.</param>
        /// <param name="strValues">List to set initially.</param>
        public MRUList(ComboBox cbUse, string strValues)
        {
            m_cbUse = cbUse;

            // The control must be assigned first because SetList works on it.
            SetList(strValues);
        }

        /// <summary>
        /// Initial constructor
        /// </summary>
        /// <param name="cbUse">The control to work with. </param>
        public MRUList(ComboBox cbUse) : this(cbUse, string.Empty)
        {}

        /// <summary>
        /// Save the current text to the list.
        /// </summary>
        public void StoreCurrent()
        {
            // Text that is empty or only whitespace is not stored.
            var strCurr = m_cbUse.Text.Trim();

            if (string.IsNullOrEmpty(strCurr) == false)
            {
                // Find this entry in the current list.  If not there it is -1
                int nEntry = m_cbUse.Items.IndexOf(strCurr);

                // Index 0 means the entry is already on top, so nothing changes. Matching uses
                // string equality, so it is case-sensitive.
                if (nEntry != 0)
                {
                    if (nEntry != -1)   // If it is in the list already remove it so we can insert it at the top
                        m_cbUse.Items.RemoveAt(nEntry);

                    // New entries go on top, so the trim below drops the oldest from the end.
                    m_cbUse.Items.Insert(0, strCurr);   // New entry or moving to top of the list

                    TrimToMax();        // If we are inserting, we may need to trim off anything past the limit
                    // Runs after the trim; the entry at index 0 always survives, since MaxItems is
                    // at least 5.
                    SetCurrentEntry(strCurr);
                }
            }
        }

        /// <summary>
        /// Restores the list from a save.  Works with the GetList member to store list to 
        /// to and from projects, registry and files.
        /// </summary>
        /// <param name="strList">String representation of the list.  Should be empty not null.</param>
        public void SetList(string strList)
        {
            SetList(strList, true);
        }
        public void SetList(string strList, bool bSetFirst)
        {
            m_cbUse.Items.Clear();

            // strList must not be null, since Length is read on it. The items are cleared first,
            // so an empty string leaves the box empty.
            if (strList.Length > 0)
            {
                // Escaping is needed because "|" is alternation in a regular expression. Example:
                // "a%|%b" gives "a" and "b"; empty pieces between separators become empty items.
                m_cbUse.Items.AddRange(Regex.Split(strList, Regex.Escape(c_strSeparator)));
                TrimToMax();

                if (bSetFirst == true && m_cbUse.Items.Count > 0)
                    SetCurrentEntry((string)m_cbUse.Items[0]);
            }
        }


        /// <summary>
        /// Supplies a string list representation of the items in the MRU which can
        ///  be stored to a project, registry or file.
        /// </summary>
        /// <returns>String representation of current list.</returns>
        public string GetList()
        {
            var bldList = new StringBuilder();

            for (int n = 0; n < m_cbUse.Items.Count; n++)
            {
                if (n > 0)
                    bldList.Append(c_strSeparator);

                // Items are written with ToString, so an item that contains the separator comes
                // back as two items on reload.
                bldList.Append(m_cbUse.Items[n]);
            }

            return bldList.ToString();
        }


        /// <summary>
        /// Returns the top most entry in a string list representation.  This is a
        /// member so that the top most entry can be checked and/or retrived without
        /// requiring me to instantiate an actual MRUList object.
        /// </summary>
        /// <param name="strList"></param>
        /// <returns></returns>
        public static string GetTop(string strList)
        {
            string strResult = string.Empty;

            if (strList.Length > 0)
            {
                // An ordinal search matches the separator characters exactly, whatever the
                // culture. Example: "a%|%b" returns "a"; a null list throws.
                int nIndex = strList.IndexOf(c_strSeparator, System.StringComparison.Ordinal);

                if (nIndex > -1)
                    strResult = strList.Substring(0, nIndex);
                else
                    strResult = strList;
            }

            return strResult;
        }


        /// <summary>
        /// Remove any items that are pass the size limit.
        /// </summary>
        private void TrimToMax()
        {
            // Removes from the end, where the oldest entries sit.
            while (m_cbUse.Items.Count > m_nMaxItems)
                m_cbUse.Items.RemoveAt(m_cbUse.Items.Count - 1);
        }

        /// <summary>
        /// Given a string goes through the combobox and looks for an item
        /// that matches and selects it or in the text box if the item isn't
        /// found in the list.
        /// </summary>
        /// <param name="strValue">Entry to try to select.</param>
        private void SetCurrentEntry(string strValue)
        {
            // Text is set first so the value is shown even when no item can be selected.
            m_cbUse.Text = strValue;

            try
            {
                // Default always fails if there is no exact match
                m_cbUse.SelectedItem = strValue;
            }
            catch  // Don't care at this point what happen here
            {
                // FindString matches the first item that starts with the value, ignoring case, so
                // a longer entry may be selected.
                int nIndex = m_cbUse.FindString(strValue);

                if (nIndex != -1)
                    m_cbUse.SelectedIndex = nIndex;

                // Else the item exists only because it's in the Text property above
            }
        }
    }
}
