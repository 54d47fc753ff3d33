/*
 * Keeps an ordered list of named file categories, each holding unique normalized extensions, and
 * turns it into file dialog Filter strings of alternating display text and patterns separated by
 * '|'. Category names match case-insensitively, and every extension passes through CleanExtension
 * before it is stored or looked up. The open filter has one entry per category, while the save
 * filter has one entry per extension and leaves out categories flagged ApplicationAll. The two
 * index methods return 1-based positions that follow those layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.WPFGUI.FileCollection;

// ReSharper disable once InconsistentNaming
public class FileListCompiler
{
    /// <summary>
    /// Category order sets the entry order of the open filter and the group order of the save
    /// filter, so MoveTop changes both.
    /// </summary>
    private readonly List<Category> _lstCategory = new();

    public FileListCompiler()
    {
    }

    public Category this[int index]
    {
        get => _lstCategory[index];
        set => _lstCategory[index] = value;
    }

    public int Count
    {
        get => _lstCategory.Count;
    }

    /// <summary>
    /// A name matching case-insensitively returns the existing category and ignores applicationAll,
    /// keeping the stored flag; otherwise a new category is appended at the end.
    /// </summary>
    public Category Add(string value, bool applicationAll)
    {
        Category? newItem = null;

        int nIndex = IndexOf(value);
        if (nIndex != -1)
        {
            newItem = _lstCategory[nIndex];
        }
        else
        {
            newItem = new Category(value, applicationAll);
            _lstCategory.Add(newItem);
        }

        return newItem;
    }

    public void Remove(string value)
    {
        int nIndex = IndexOf(value);
        if (nIndex != -1)
        {
            _lstCategory.RemoveAt(nIndex);
        }
    }

    /// <summary>
    /// Moves the named category to index 0 and returns it; returns null when the name is absent or
    /// already first, since the test is greater than zero.
    /// </summary>
    public Category MoveTop(string value)
    {
        Category newItem = null;

        int nIndex = IndexOf(value);
        if (nIndex > 0)
        {
            newItem = _lstCategory[nIndex];
            _lstCategory.RemoveAt(nIndex);
            _lstCategory.Insert(0, newItem);
        }

        return newItem;
    }

    public bool Contains(string value)
    {
        return IndexOf(value) != -1;
    }

    public void Clear()
    {
        _lstCategory.Clear();
    }


    /// <summary>
    /// Ordinal case-insensitive match on Name, so "Images" and "IMAGES" are the same category; -1
    /// when none matches.
    /// </summary>
    public int IndexOf(string value)
    {
        return _lstCategory.FindIndex(item => string.Compare(value, item.Name,
            StringComparison.OrdinalIgnoreCase) == 0);
    }

    public IEnumerator GetEnumerator()
    {
        return _lstCategory.GetEnumerator();
    }

    /// <summary>
    /// Yields each stored extension category by category in list order; an extension held by two
    /// categories appears twice.
    /// </summary>
    public IEnumerable<string> ListEntensions()
    {
        for (int intCategory = 0; intCategory < _lstCategory.Count; intCategory++)
        {
            for (int intExt = 0; intExt < _lstCategory[intCategory].Count; intExt++)
            {
                yield return _lstCategory[intCategory][intExt];
            }
        }
    }


    /// <summary>
    /// One entry per category as "Name|patterns"; for example Text{txt,log} and Images{png} with
    /// bAddAllFiles give "Text|*.txt;*.log|Images|*.png|All Files|*.*".
    /// </summary>
    public string MakeOpenFilter(bool bAddAllFiles, bool addCompressed = false)
    {
        var lstResults = new StringBuilder();

        int intIndex;
        for (intIndex = 0; intIndex < _lstCategory.Count; intIndex++)
        {
            if (intIndex > 0)
            {
                lstResults.Append("|");
            }

            string? strName = _lstCategory[intIndex].Name;
            // Null or empty names become "Unnamed" so the display half of the pair is never blank.
            if (string.IsNullOrEmpty(strName))
            {
                strName = "Unnamed";
            }

            lstResults.Append(strName);
            lstResults.Append("|");
            lstResults.Append(_lstCategory[intIndex].Compile(addCompressed));
        }

        if (bAddAllFiles)
        {
            // After the loop intIndex equals the category count, so the separator is written only
            // when a category entry came before.
            if (intIndex > 0)
            {
                lstResults.Append("|");
            }

            lstResults.Append("All Files|*.*");
        }

        return lstResults.ToString();
    }

    /// <summary>
    /// Returns the 1-based position of the first category holding the extension, in
    /// MakeOpenFilter's entry order; Contains cleans the input, so ".TXT" finds txt. Falls back to
    /// 1 when nothing matches.
    /// </summary>
    public int GetOpenFilterIndex(string strExtension)
    {
        for (int intIndex = 0; intIndex < _lstCategory.Count; intIndex++)
        {
            if (_lstCategory[intIndex].Contains(strExtension))
            {
                return intIndex + 1;
            }
        }

        return 1;
    }

    /// <summary>
    /// One entry per extension, skipping ApplicationAll categories; Text{txt,log} gives "Text
    /// (*.txt)|*.txt|Text (*.log)|*.log", and addCompressed adds a "Text - compressed
    /// (*.txt.gz)|*.txt.gz" entry after each.
    /// </summary>
    public string MakeSaveFilter(bool bAddAllFiles, bool addCompressed = false)
    {
        var lstResults = new StringBuilder();

        int intIndex;
        int intExt;
        // Counts entries written rather than categories, so no leading separator appears when
        // skipped or empty categories come first.
        int intCount = 0;
        for (intIndex = 0; intIndex < _lstCategory.Count; intIndex++)
        {
            if (_lstCategory[intIndex].ApplicationAll) continue;
            for (intExt = 0; intExt < _lstCategory[intIndex].Count; intExt++)
            {
                if (intCount > 0)
                {
                    lstResults.Append("|");
                }

                string? strName = _lstCategory[intIndex].Name;

                if (string.IsNullOrEmpty(strName))
                {
                    strName = "Unnamed";
                }

                lstResults.Append(strName);
                lstResults.Append(" (");
                lstResults.Append("*.");
                lstResults.Append(_lstCategory[intIndex][intExt]);
                lstResults.Append(")");
                lstResults.Append("|");
                lstResults.Append("*.");
                lstResults.Append(_lstCategory[intIndex][intExt]);
                
                if (addCompressed)
                {
                    lstResults.Append("|");
                    lstResults.Append(strName);
                    lstResults.Append(" - compressed");
                    lstResults.Append(" (");
                    lstResults.Append("*.");
                    lstResults.Append(_lstCategory[intIndex][intExt]);
                    lstResults.Append(".gz");
                    lstResults.Append(")");
                    lstResults.Append("|");
                    lstResults.Append("*.");
                    lstResults.Append(_lstCategory[intIndex][intExt]);
                    lstResults.Append(".gz");
                }

                intCount++;
            }
        }

        if (bAddAllFiles)
        {
            if (intCount > 0)
            {
                lstResults.Append("|");
            }

            lstResults.Append("All Files (*.*)|*.*");
        }

        return lstResults.ToString();
    }

    /// <summary>
    /// Walks the same order and skipping rule as MakeSaveFilter, one step per extension; with
    /// Text{txt,log}, "LOG" cleans to "log" and returns 2. Falls back to 1 when not found.
    /// </summary>
    public int GetSaveFilterIndex(string strExtension)
    {
        string strExt = CleanExtension(strExtension);
        int intCount = 0;
        for (int intIndex = 0; intIndex < _lstCategory.Count; intIndex++)
        {
            if (_lstCategory[intIndex].ApplicationAll) continue;
            for (int intExt = 0; intExt < _lstCategory[intIndex].Count; intExt++)
            {
                if (_lstCategory[intIndex][intExt] == strExt)
                {
                    return intCount + 1;
                }

                intCount++;
            }
        }

        return 1;
    }

    /// <summary>
    /// Keeps only ASCII letters and digits and lowercases, so ".TXT" becomes "txt" and "tar.gz"
    /// becomes "targz"; null or empty input gives an empty string.
    /// </summary>
    public static string CleanExtension(string? strIn)
    {
        return string.IsNullOrEmpty(strIn)
            ? string.Empty
            : Regex.Replace(strIn, "[^A-Z0-9]", string.Empty, RegexOptions.IgnoreCase).ToLower();
    }

    #region Category Class

    /// <summary>
    /// A named group of unique cleaned extensions in insertion order; ApplicationAll marks groups
    /// that appear in open filters but are left out of save filters.
    /// </summary>
    public class Category
    {
        private readonly string _strCategory;
        private readonly List<string> _lstExtensions = new();
        private readonly bool _applicationAll;

        internal Category(string? strName, bool applicationAll)
        {
            _strCategory = strName;
            _applicationAll = applicationAll;
        }

        public string Name
        {
            // ReSharper disable once ConvertToAutoProperty
            get { return _strCategory; }
        }

        public bool ApplicationAll
        {
            get { return _applicationAll; }
        }

        public int Count
        {
            get { return _lstExtensions.Count; }
        }

        public string this[int index]
        {
            get { return _lstExtensions[index]; }
        }

        /// <summary>
        /// Inputs that clean to nothing, such as "." or "*", are dropped, and an extension already
        /// present is not added twice.
        /// </summary>
        public void Add(string value)
        {
            string strValue = CleanExtension(value);
            if (string.IsNullOrEmpty(strValue))
            {
                return;
            }

            if (!_lstExtensions.Contains(strValue))
            {
                _lstExtensions.Add(strValue);
            }
        }

        public void Remove(string value)
        {
            string strValue = CleanExtension(value);
            _lstExtensions.Remove(strValue);
        }

        public bool Contains(string value)
        {
            string strValue = CleanExtension(value);
            return _lstExtensions.Contains(strValue);
        }

        public void Clear()
        {
            _lstExtensions.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _lstExtensions.GetEnumerator();
        }

        /// <summary>
        /// Joins the extensions as "*.txt;*.log"; addCompressed adds ".gz" and ".gzip" variants
        /// after each, giving "*.txt;*.txt.gz;*.txt.gzip".
        /// </summary>
        internal string Compile(bool addCompressed)
        {
            var lstResults = new StringBuilder();

            for (int nIndex = 0; nIndex < _lstExtensions.Count; nIndex++)
            {
                if (nIndex > 0)
                {
                    lstResults.Append(";");
                }

                lstResults.Append("*.");
                lstResults.Append(_lstExtensions[nIndex]);

                if (addCompressed)
                {
                    lstResults.Append(";");
                    lstResults.Append("*.");
                    lstResults.Append(_lstExtensions[nIndex]);
                    lstResults.Append(".gz");
                    lstResults.Append(";");
                    lstResults.Append("*.");
                    lstResults.Append(_lstExtensions[nIndex]);
                    lstResults.Append(".gzip");
                }
            }

            return lstResults.ToString();
        }
    }

    #endregion
}
