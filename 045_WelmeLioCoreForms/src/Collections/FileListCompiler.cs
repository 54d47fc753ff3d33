using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Forms.Collections
{
    // --------------------------------------------------------

    /// <summary>
    /// Takes a list of file types a file types in a  and compiles it down into a <see cref="System.Windows.Forms.OpenFileDialog"/> suitable list - handled strings cleanly - removes duplicates - etc.
    /// </summary>
    public class FileListCompiler
    {
        /// <summary>
        /// Whole collection of file categories
        /// </summary>
        private readonly List<Category> _lstCategory = new List<Category>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public FileListCompiler()
        {
        }

        /// <summary>
        /// Gets or sets an item from the categorie list
        /// </summary>
        /// <param name="index">The position of the item. This is zero-based. Use <see cref="Count"/> to determine the valid range.</param>
        /// <returns>Returns the item at the stated position.</returns>
		public Category this[int index]
        {
            get { return (_lstCategory[index]); }
            // Setting an item bypasses Add, so it can bring in a category whose name already
            // exists.
            set { _lstCategory[index] = value; }
        }

        /// <summary>
        /// The number of categories in this list
        /// </summary>
        public int Count
        {
            get { return (_lstCategory.Count); }
        }

	    /// <summary>
		/// Adds the given extension within the category of files, creating a new category if not already there.
		/// </summary>
	    /// <remarks>You can specify just the cateogry, for example "Jpeg", and the value will kept as blank</remarks>
		/// <param name="value">The category to add the type to</param>
		public Category Add(string value)
		{
			Category fcNew = null;

			// Category names compare ignoring case, so Add("jpeg") after Add("Jpeg") returns the
			// existing category and keeps the first spelling.
			int intCategory = IndexOf(value);

			// Check if the category already exists
			if (intCategory != -1)
			{
				fcNew = _lstCategory[intCategory];
			}
			else
			{
				fcNew = new Category(value);

				// Add new category if it doesn't already exist
				_lstCategory.Add(fcNew);
			}

			return (fcNew);
		}

        /// <summary>
        /// Removes an extension from the list of all file types, or removes a category of file types altogether
        /// </summary>
        /// <param name="value">Category to remove. For example "Jpeg"</param>
        public void Remove(string value)
        {
	        // Only category names are matched. An extension passed here removes nothing unless a
	        // category has that name.
	        int index = IndexOf(value);

	        if (index != -1)
	        {
		        _lstCategory.RemoveAt(index);
	        }
        }

        /// <summary>
        /// Determines whether the wharacter list contains a specific value.
        /// </summary>
        /// <remarks>You can specify just the cateogry, for example "Jpeg", and the value will kept as blank</remarks>
        /// <param name="value">The value to look for</param>
        /// <returns>True if the value is found in the category of file types</returns>
        public bool Contains(string value)
        {
            return !(IndexOf(value) == -1);
        }

        /// <summary>
        /// Removes all categories and children from this collection
        /// </summary>
        public void Clear()
        {
            _lstCategory.Clear();
        }

        /// <summary>
        /// Determines the index of a specific item in the file type category list.
        /// </summary>
        /// <remarks>You can specify just the cateogry, for example "Jpeg", and the value will kept as blank</remarks>
        /// <param name="value">The value to search for</param>
        /// <returns>The items category index, or -1 if not found</returns>
        public int IndexOf(string value)
        {
            // Returns the first category whose name matches ignoring case, or -1 when none does.
            return (_lstCategory.FindIndex(item => string.Compare(value, item.Name, StringComparison.OrdinalIgnoreCase) == 0));
        }

        /// <summary>
		/// Returns an enumerator that iterates through the list of categories
		/// </summary>
		/// <returns>an enumerator that iterates through the list of characters</returns>
        public IEnumerator GetEnumerator()
        {
	        return (_lstCategory.GetEnumerator());
        }

        /// <summary>
		/// Takes all of the file typess within this collection and compiles them up into a string suitable for use by <see cref="System.Windows.Forms.OpenFileDialog"/> lists.
		/// </summary>
		/// <param name="bAddAllFiles">Shows whether to add 'All files' to the end of the string</param>
		/// <returns>A string for use with the 'open file' dialogue</returns>
        public string MakeOpenFilter(bool bAddAllFiles)
        {
	        StringBuilder stbFilter = new StringBuilder();
	        int index;

	        // Builds name and pattern pairs: "Jpeg" [jpg, jpeg] and "Text" [txt] give
	        // "Jpeg|*.jpg;*.jpeg|Text|*.txt". A category with no extensions gives an empty
	        // pattern.
	        for (index = 0; index < _lstCategory.Count; index++)
	        {
		        if (index > 0)
		        {
			        stbFilter.Append("|");
		        }

		        stbFilter.Append(_lstCategory[index].Name);
		        stbFilter.Append("|");
		        stbFilter.Append(_lstCategory[index].Compile());
	        }

	        if (bAddAllFiles)
	        {
		        // index equals the category count here, so the separator is added only when
		        // categories came before.
		        if (index > 0)
		        {
			        stbFilter.Append("|");
		        }

		        stbFilter.Append("All Files|*.*");
	        }

	        return (stbFilter.ToString());
        }

        /// <summary>
        /// Given an extension, returns the category index that will save files with this name
        /// </summary>
        /// <param name="strExtension">The extension to look for</param>
        /// <returns>If found, returns the category index, if not, returns 1</returns>
        public int GetOpenFilterIndex(string strExtension)
        {
	        // Dialog FilterIndex values start at 1, so the first category is 1. An unknown
	        // extension also returns 1, selecting the first filter. Category.Contains cleans the
	        // input, so ".JPG" finds "jpg".
	        for (int intIndex = 0; intIndex < _lstCategory.Count; intIndex++)
	        {
		        if (_lstCategory[intIndex].Contains(strExtension))
		        {
			        return (intIndex + 1);
		        }
	        }

	        return (1);
        }

        /// <summary>
        /// Takes all of the file typess within this collection and compiles them up into a string suitable for use by <see cref="System.Windows.Forms.SaveFileDialog"/> lists.
        /// </summary>
        /// <param name="bAddAllFiles">Shows whether to add 'All files' to the end of the string</param>
        /// <returns>A string for use with the 'save file' dialogue</returns>
        public string MakeSaveFilter(bool bAddAllFiles)
        {
	        StringBuilder strFilter = new StringBuilder();
	        int intX;
	        int intIndex;
	        int nCount = 0;

	        // One filter entry per extension rather than per category, for example "Jpeg
	        // (*.jpg)|*.jpg|Jpeg (*.jpeg)|*.jpeg". Categories without extensions add nothing.
	        for (intX = 0; intX < _lstCategory.Count; intX++)
	        {
		        for (intIndex = 0; intIndex < _lstCategory[intX].Count; intIndex++)
		        {
			        if (nCount > 0)
			        {
				        strFilter.Append("|");
			        }

			        strFilter.Append(_lstCategory[intX].Name);
			        strFilter.Append(" (");
			        strFilter.Append("*.");
			        strFilter.Append(_lstCategory[intX][intIndex]);
			        strFilter.Append(")");
			        strFilter.Append("|");
			        strFilter.Append("*.");
			        strFilter.Append(_lstCategory[intX][intIndex]);

			        nCount++;
		        }
	        }

	        if (bAddAllFiles)
	        {
		        if (nCount > 0)
		        {
			        strFilter.Append("|");
		        }

		        strFilter.Append("All Files (*.*)|*.*");
	        }

	        return (strFilter.ToString());
        }

        /// <summary>
        /// Given an extension, returns the category index that will save files with this name
        /// </summary>
        /// <param name="strExtension">The extension to look for</param>
        /// <returns>If found, returns the category index, if not, returns 1</returns>
        public int GetSaveFilterIndex(string strExtension)
        {
	        // Cleaned the same way as stored extensions, so ".JPG" matches "jpg".
	        string strClean = CleanExtension(strExtension);

	        int intX;
	        int intIndex;
	        int nCount = 0;

	        for (intX = 0; intX < _lstCategory.Count; intX++)
	        {
		        for (intIndex = 0; intIndex < _lstCategory[intX].Count; intIndex++)
		        {
			        if (_lstCategory[intX][intIndex] == strClean)
			        {
				        // The count walks extensions in the same order as MakeSaveFilter, giving
				        // that entry's 1-based position. With "Text" [txt, log] and "Rich" [rtf],
				        // "rtf" gives 3.
				        return (nCount + 1);
			        }

			        nCount++;
		        }
	        }

	        return (1);
        }

        /// <summary>
        /// Cleans extensions/category names so that they are in a usable format
        /// </summary>
        /// <param name="strIn">String to clean</param>
        /// <returns>Cleaned string</returns>
        public static string CleanExtension(string strIn)
        {
            if (string.IsNullOrEmpty(strIn))
            {
                return string.Empty;
            }

	        // Everything but ASCII letters and digits is dropped and the rest lower-cased: ".JPG"
	        // becomes "jpg" and "*.tar.gz" becomes "targz".
	        return (Regex.Replace(strIn, "[^A-Z0-9]", string.Empty, RegexOptions.IgnoreCase)).ToLower();
        }

        //--------------------------------------------------------

        /// <summary>
        /// Represents an item in the <see cref="FileListCompiler"/> collection. This category of files.
        /// </summary>
        public class Category
        {
            /// <summary>
            /// Represents the category of file types we are using. For example "Jpeg Files"
            /// </summary>
            private readonly string _strCategory;

            /// <summary>
            /// Whole collection of file types
            /// </summary>
            private readonly List<string> _lstExtensions = new List<string>();

            /// <summary>
            /// Initializes a new instance of the <see cref="Category"/> class.
            /// </summary>
            internal Category(string strName)
            {
                // The name is kept as given, not cleaned, because it is the text shown in the
                // filter.
                _strCategory = strName;
            }

            /// <summary>
            /// Gets the name of the category for this list
            /// </summary>
            public string Name
            {
                get { return (_strCategory); }
            }

            /// <summary>
            /// The number of extensions in this category
            /// </summary>
            public int Count
            {
	            get { return (_lstExtensions.Count); }
            }

            /// <summary>
            /// Gets a specific item from the extension list
            /// </summary>
            /// <param name="index">The position of the item. This is zero-based. Use <see cref="Count"/> to determine the valid range.</param>
            /// <returns>Returns the item at the stated position.</returns>
            public string this[int index]
            {
                get { return(_lstExtensions[index]); }
            }
            
            /// <summary>
            /// Adds an extension to this category, making sure it is cleaned up ready to go
            /// </summary>
            public void Add(string value)
            {
                string strValue = FileListCompiler.CleanExtension(value);

				// Input that cleans to nothing, such as "*." or null, is ignored. Duplicates after
				// cleaning are stored once, so "JPG" and ".jpg" give one entry.
				if (string.IsNullOrEmpty(strValue))
				{
					return;
				}

				if (!_lstExtensions.Contains(strValue))
                {
                    _lstExtensions.Add(strValue);
                }
            }

            /// <summary>
            /// Deletes a particular extension from this category 
            /// </summary>
            /// <param name="value">The value, cleaned with <see cref="FileListCompiler.CleanExtension"/></param>
            public void Remove(string value)
            {
				string strValue = FileListCompiler.CleanExtension(value);
				// Cleaned first so the value is removed in the same form it was stored.
				_lstExtensions.Remove(strValue);
            }

            /// <summary>
            /// Determines whether the wharacter list contains a specific value.
            /// </summary>
            /// <param name="value">The value to look for. This doesn't have to be cleaned up</param>
            /// <returns>True if the extension is found in the category</returns>
            public bool Contains(string value)
            {
                string strValue = FileListCompiler.CleanExtension(value);
                return _lstExtensions.Contains(strValue);
            }
            
            /// <summary>
            /// Removes all extensions from this category
            /// </summary>
            public void Clear()
            {
                _lstExtensions.Clear();
            }

            /// <summary>
			/// Returns an enumerator that iterates through the extensions in this category
			/// </summary>
			/// <returns>An enumerator that iterates through the character list</returns>
            public IEnumerator GetEnumerator()
            {
	            return (_lstExtensions.GetEnumerator());
            }

            /// <summary>
            /// Takes all of the file extensions within this category and compiles them up into a string suitable for use by <see cref="System.Windows.Forms.OpenFileDialog"/> lists.
            /// </summary>
            /// <returns>A string suitable for use by the category</returns>
	        internal string Compile()
	        {
		        // Extensions are joined with ";" within one filter: [jpg, jpeg] gives
		        // "*.jpg;*.jpeg", and none gives an empty string.
		        StringBuilder stbExtensions = new StringBuilder();

		        for (int intIndex = 0; intIndex < _lstExtensions.Count; intIndex++)
		        {
			        if (intIndex > 0)
			        {
				        stbExtensions.Append(";");
			        }
			        stbExtensions.Append("*.");
			        stbExtensions.Append(_lstExtensions[intIndex]);
		        }

				return (stbExtensions.ToString());
	        }
    	}
    }
}
