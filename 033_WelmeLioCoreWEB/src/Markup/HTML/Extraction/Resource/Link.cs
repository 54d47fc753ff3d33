/*
 * Describes one resource link found on a page: its page URL, an optional full URL, a content type,
 * a set of names and an untyped tag. Names live in a list that is kept sorted without
 * case-insensitive duplicates and is created only when first needed. Name reads the first of them,
 * or a static fallback shared by all links. The tag is a free slot that is read back through
 * GetTag or CheckTag with a type test. After construction only the names and the tag can change;
 * the URLs and content type are fixed by whichever constructor was used.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
    public class Link
    {
        #region Instance Vars
        private readonly string                   _strPageURL;
        private readonly string                   _strFullURL;
        /// <summary>
        /// Null until the first AddName or AddNames call, or a copy of a link that had names;
        /// HaveNames and Name treat null as no names.
        /// </summary>
        private          List<string>             _lstNames;
        private readonly MIMEType                 _contentType;
        private		     object                   _objTag;
        #endregion
        #region Constructors
        public Link(string strPageUrl)
        {
            _strPageURL = strPageUrl;
            _contentType = MIMEType.Empty;
        }

        public Link(string strPageUrl, MIMEType contentType)
        {
            _strPageURL  = strPageUrl;
            _contentType = contentType;
        }

        public Link(string strPageUrl, string strFullURL)
        {
            _strPageURL  = strPageUrl;
            _strFullURL  = strFullURL;
            _contentType = MIMEType.Empty;
        }

        public Link(string strPageUrl, string strFullURL, MIMEType contentType)
        {
            _strPageURL  = strPageUrl;
            _strFullURL  = strFullURL;
            _contentType = contentType;
        }

        public Link(Link linkCopy)
        {
            _strPageURL  = linkCopy._strPageURL;
            _strFullURL  = linkCopy._strFullURL;
            // The name list is copied, so names added to either link don't appear in the other;
            // the tag is assigned as is, so a reference-type tag is one object shared by both
            // links.
            _lstNames    = linkCopy._lstNames != null ? new List<string>(linkCopy._lstNames) : null;
            _contentType = linkCopy._contentType;
            _objTag      = linkCopy.Tag;             //hazard
        }
        #endregion
        #region Properties
        public string PageURL     { get { return _strPageURL; } }
        /// <summary>
        /// When no full URL was given, or it is empty, the page URL is returned instead, so this
        /// never yields null while the page URL is set.
        /// </summary>
        public string FullURL     { get
                                    {
                                        if (String.IsNullOrEmpty(_strFullURL))
                                        {
                                            return _strPageURL;
                                        }
                                        return _strFullURL;
                                    }}
        public string Name        { get
            {
                // Because names are kept sorted, this is the first name in case-insensitive order,
                // not the first one added.
                if (HaveNames())
                {
                    return _lstNames[0];
                }
                return s_strEmptyName;
            } }
        public List<string> Names { get
                                    {
                                        // Returns the live list, or null if no name was ever
                                        // added; inserting into it directly can break the sort
                                        // order that the binary search in AddName relies on.
                                        return _lstNames;
                                    } }
        public MIMEType ContentType { get { return _contentType; } }
        public object Tag         { get { return _objTag; } set { _objTag = value; } }
        #endregion
        #region Static Properties
        /// <summary>
        /// Static, so setting it changes Name for every link that has no names.
        /// </summary>
        public static string EmptyName
        {
            get { return s_strEmptyName; }
            set { s_strEmptyName = value; }
        }
        #endregion
        #region Methods
        public void      AddName(string strName)
        {
            if (String.IsNullOrEmpty(strName))
            {
                return;
            }

            CheckNames();

            // Example: with ["alpha","gamma"], adding "Beta" gives -2 here, ~(-2) is 1, and the
            // result is ["alpha","Beta","gamma"]; adding "ALPHA" finds index 0 and is skipped.
            Int32 iIndex = _lstNames.BinarySearch(strName, StringComparer.OrdinalIgnoreCase);
            if (iIndex < 0)
            {
                iIndex = ~iIndex;
                _lstNames.Insert(iIndex, strName);
            }
        }

        public void      AddNames(IEnumerable<string> enumNames)
        {
            // The list is created even when the argument is null, so afterwards Names returns an
            // empty list rather than null.
            CheckNames();

            if (enumNames == null)
            {
                return;
            }

            Int32 iIndex;
            foreach (string strName in enumNames)
            {
                if (String.IsNullOrEmpty(strName))
                {
                    continue;
                }

                iIndex = _lstNames.BinarySearch(strName, StringComparer.OrdinalIgnoreCase);
                if (iIndex < 0)
                {
                    iIndex = ~iIndex;
                    _lstNames.Insert(iIndex, strName);
                }
            }
        }

        public bool      HaveNames()
        {
            if (_lstNames == null)
            {
                return false;
            }

            return _lstNames.Count > 0;
        }

        public T         GetTag<T>()
        {
            if (_objTag is T)
            {
                return (T)_objTag;
            }

            return default(T);
        }

        public T         CheckTag<T>() where T : new()
        {
            if (_objTag is T)
            {
                return (T)_objTag;
            }

            // For value types default(T) is returned, which equals new T() for structs. Only
            // reference types get a new instance, and it is not stored as the tag, so each such
            // call returns a different object.
            if (null != default(T))
            {
                return default(T);
            }

            return new T();
        }

        public void      SetTag<T>(T tTag) { _objTag = tTag; }
        #endregion
        #region Private Methods
        private void     CheckNames()
        {
            if (_lstNames != null)
            {
                return;
            }

            _lstNames = new List<string>();
        }
        #endregion
        #region Static
        private static string s_strEmptyName = "<No Name>";
        #endregion
    }
}
