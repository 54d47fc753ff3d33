using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using WelmeLio.Windows.API.Helper;
using WelmeLio.Windows.API.API;
using System.IO;

namespace WelmeLio.Core.Forms.ExternalEditor
{
    /// <summary>
    /// Defines an external editor command
    /// </summary>
    public class EditorCmd
    {
        /// <summary>
        /// Named constant for the maximum name length, 256 should allow for everything I can think of
        /// so not many need to expand that, but if they do it is defined here
        /// </summary>
        private const int c_intMaxNameLength = 256;

        private EditorCmdCollection _ccParent;
        private int _intChangeCount;
        private string _strName = String.Empty;
        private string _strExtension = String.Empty;
        private string _strExePath = String.Empty;
        private string _strCommandLine =  String.Empty;
        private int _nOrdinal = -1;

        /// <summary>
        /// Initializes the EditorCmd with the passed in name, given the passed in name does not break the name rules
        /// </summary>
        /// <param name="strName"></param>
        internal EditorCmd(string strName)
        {
            // The name goes through CleanName only, so an empty name is accepted here; the empty
            // check lives in the Name setter and the duplicate check in the collection's _Add and
            // _Insert.
            _strName = CleanName(strName);
        }

        /// <summary>
        /// Secondary constructor for cloning
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="colCopy"></param>
        internal EditorCmd(string strName, EditorCmd colCopy)
            : this(colCopy)
        {
            // The copy constructor runs first and copies everything, including the ordinal and
            // change count, and then only the name is replaced.
            _strName = CleanName(strName);
        }

        /// <summary>
        /// Copy constructor for copying
        /// </summary>
        /// <param name="colCopy"></param>
        internal EditorCmd(EditorCmd colCopy)
        {
            // The parent is not copied, so a copy starts detached until a collection sets Parent
            // on it.
            _strName = colCopy._strName;
            _strExtension = colCopy._strExtension;
            _strExePath = colCopy._strExePath;
            _strCommandLine = colCopy._strCommandLine;
            _nOrdinal = colCopy._nOrdinal;
            _intChangeCount = colCopy._intChangeCount;
        }

        /// <summary>
        /// Gets and sets the parent collection. When settable this also sets the ordinal to -1 if set to null
        /// </summary>
        internal EditorCmdCollection Parent
        {
            get { return _ccParent; }
            set 
            { 
                // Detaching resets the ordinal to -1, but attaching does not set it; the
                // collection sets ordinals afterwards through _UpdateOrdinals.
                _ccParent = value;
                if (_ccParent == null)
                    _nOrdinal = -1;
            }
        }

        /// <summary>
        /// Gets and sets the name of the Editor Command. Cannot be null, cannot be the same as another in the parent collection, is cut to the max name length.
        /// </summary>
        public string Name
        {
            get {return _strName; }
            set
            {
                // The value is cleaned before the empty check, so a name of only whitespace
                // becomes empty and is rejected.
                value = CleanName(value);
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentNullException("The Editor name cannot be empty.");

                // A change in case only, such as "vim" to "VIM", counts as no change, so the
                // stored casing stays the same and no change event is raised.
                if(String.Compare(value, _strName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if(_ccParent != null)
                    {
                        // Lookup by name in the parent ignores case, so "Notepad" clashes with an
                        // existing "NOTEPAD".
                        EditorCmd eTemp = _ccParent[value];
                        if(eTemp != null && !ReferenceEquals(eTemp, this))
                            throw new ArgumentException("The Editor name already exists in the collection.");
                    }
                    // The name is stored before _FireChanged, so listeners already see the new
                    // name when the event arrives.
                    _strName = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets and sets the extension the editor associates with
        /// </summary>
        public string Extension
        {
            get { return _strExtension; }
            set
            {
                // Every non-word character is removed, so ".txt" is stored as "txt" and "c++" as
                // "c". A null value makes Regex.Replace throw.
                value = Regex.Replace(value, "\\W", String.Empty);
                if(!Object.Equals(value, _strExtension))
                {
                    _strExtension = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets and sets the path of the exe to execute
        /// </summary>
        public string ExePath
        {
            get { return _strExePath; }
            set
            {
                // ExePath and CommandLine are stored as given, without trimming or checks;
                // validity is only looked at in IsValid.
                if(!Object.Equals(value, _strExePath))
                {
                    _strExePath = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets and sets the command line
        /// </summary>
        public string CommandLine
        {
            get { return _strCommandLine; }
            set
            {
                if(!Object.Equals(value, _strCommandLine))
                {
                    _strCommandLine = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets the position of the EditorCmd in its collection, -1 when it is not in one.
        /// Cannot be set outside the collection this belongs to
        /// </summary>
        public int Ordinal
        {
            get { return _nOrdinal; }
            internal set
            {
                _nOrdinal = value;
            }
        }

        /// <summary>
        /// Gets the number of changes that EditorCmd has had. 
        /// </summary>
        public int ChangeCount
        {
            get { return _intChangeCount; }
            internal set { _intChangeCount = value; }
        }

        /// <summary>
        /// An entry is usable when it has an extension and its exe path points to an existing file.
        /// This reads the disk on every call.
        /// </summary>
        public bool IsValid()
        {
            if (String.IsNullOrEmpty(_strExtension))
                return false;

            if (!File.Exists(_strExePath))
                return false;

            return true;
        }

        /// <summary>
        /// Returns the Editor Icon. If you are loading hundreds or thousands of Icons this will cause a lot of Unamanged resources to be loaded
        /// and may slow things down considerably especially if it needs to hit the disk.
        /// </summary>
        /// <param name="bLarge">True for large, False for small. This isn't pixels, those aren't linear,
        /// this tells shell to use the large icon or small icon version.</param>
        /// <returns>The Icon for the Editor. If something fails it returns a null reference</returns>
        public Image GetIcon(bool bLarge)
        {
            Image imgResult = null;
            Icon icoTemp = null;
            try
            {
                if (File.Exists(_strExePath))
                {
                    // The icon is turned into a bitmap, and the native handle is destroyed in the
                    // finally block, so only the managed copy is returned. Any failure gives null
                    // instead of an exception.
                    icoTemp = Shell.GetFileIcon(_strExePath, bLarge);
                    imgResult = icoTemp.ToBitmap();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (icoTemp != null)
                    User32.DestroyIcon(icoTemp.Handle);
            }

            return imgResult;
        }

        /// <summary>
        /// Attempts to Move the current object to the specified position in the cllection.
        /// </summary>
        /// <param name="nPos">The desired position to move the object too.</param>
        /// <returns>True if the object was able to be moved.</returns>
        public bool MoveTo(int nPos)
        {
            // A detached command cannot be moved and returns false.
            return _ccParent != null ? _ccParent.MoveTo(this, nPos) : false;
        }

        /// <summary>
        /// Attempts to move the current object by the specified amount in the collection.
        /// </summary>
        /// <param name="nAmount">The amount to move the current object.</param>
        /// <returns>True if the object was able to be moved.</returns>
        public bool MoveItem(int nAmount)
        {
            return _ccParent != null ? _ccParent.MoveItem(this, nAmount) : false;
        }

        /// <summary>
        /// Removes the object from its collection.
        /// </summary>
        public void Delete()
        {
            if (_ccParent != null)
                _ccParent.Remove(this);
        }

        /// <summary>
        /// The values run from the smallest difference to the largest, and the collection
        /// comparison returns the largest one it finds.
        /// </summary>
        internal enum Difference
        {
            None,
            Visual,
            Structure,
        }

        /// <summary>
        /// Compares another EditorCmd to this one to see how far they differ
        /// </summary>
        /// <param name="colComp">The other EditorCmd to compare against</param>
        /// <returns>EditorCmd.Difference.None if they are the same
        /// EditorCmd.Difference.Visual if only the exe path or command line differ
        /// EditorCmd.Difference.Structure if the name or extension differ</returns>
        internal Difference GetDifference(EditorCmd colComp)
        {
            //We only care about structure for names changes
            if (String.Compare(_strName, colComp.Name, StringComparison.OrdinalIgnoreCase) != 0)
                return Difference.Structure;

            // The extension comparison is case-sensitive, unlike the name comparison above it, so
            // "TXT" against "txt" counts as a structural difference.
            if(_strExtension != colComp.Extension)
                return Difference.Structure;

            if (String.CompareOrdinal(_strExePath, colComp.ExePath) != 0)
                return Difference.Visual;

            if (String.CompareOrdinal(_strCommandLine, colComp.CommandLine) != 0)
                return Difference.Visual;

            return Difference.None;
        }

        /// <summary>
        /// Each whitespace character becomes one space, then the ends are trimmed and the result is
        /// cut to 256 characters. For example "a\tb  " becomes "a b". A null source makes
        /// Regex.Replace throw.
        /// </summary>
        public static string CleanName(string strSource)
        {
            //Cleanup the given string
            strSource = Regex.Replace(strSource, @"\s", " ");
            strSource = strSource.Trim();
            //Make sure the name is not too long
            if (strSource.Length > c_intMaxNameLength)
                return strSource.Substring(0, c_intMaxNameLength);
            else
                return strSource;
        }

        /// <summary>
        /// Updates the changecount and fires the onchange event for the collection
        /// </summary>
        private void _FireChanged()
        {
            // The command counts its own change even when it is detached; it only reports to the
            // parent when it has one.
            _intChangeCount++;
            if (_ccParent != null)
                _ccParent.FireChanged(_nOrdinal);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Equality is an ordinal, case-sensitive name match, and it is also true against a plain
        /// string. List.Contains and IndexOf in the collection therefore match by name, not by
        /// reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // The hash uses the same case-sensitive name as Equals, so two commands that are equal
            // always have the same hash.
            return _strName.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            EditorCmd eofOther = obj as EditorCmd;
            if (eofOther != null)
                return String.CompareOrdinal(_strName, eofOther._strName);

            string strOther = obj as string;
            if(strOther != null)
                return String.CompareOrdinal(_strName, strOther);

            // Any object that is neither an EditorCmd nor a string compares as less, and so it is
            // never equal.
            return -1;
        }
    }
}
