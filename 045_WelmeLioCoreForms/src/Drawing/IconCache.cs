namespace WelmeLio.Core.Forms.Drawing
{
    using System;
    using System.Collections.Generic;
    using static WelmeLio.Windows.API.Helper.Shell;
    using System.IO;
    using System.Collections.ObjectModel;
    using WelmeLio.Windows.API.API;

    /// <summary>
    /// Caches icons to limit the overhead for repeat use
    /// </summary>
    public class IconCache
    {
        /// <summary>
        /// File icons are shared per extension or per program path and are counted through
        /// IconHandleFile. System icons stay cached until Clear.
        /// </summary>
        private bool _bLarge;
        private readonly Dictionary<SystemIcons, System.Drawing.Icon> _dictSysIcons = new Dictionary<SystemIcons, System.Drawing.Icon>();
        private readonly IconEntryCollection _iecFileIcons = new IconEntryCollection();
        private bool _bFilesLocal = true;
        private static readonly object _oLock = new object();

        /// <summary>
        /// Creates a new cache for holding icons
        /// </summary>
        /// <param name="bLarge">Set to true to use large icons. Set to false to use smaller icons (don't mix the two)</param>
        public IconCache(bool bLarge)
        {
            _bLarge = bLarge;
        }

        /// <summary>
        /// Whether to use the large or small icons with the files (Don't mix 'n' match)
        /// </summary>
        public bool LargeIcons
        {
            get { return (_bLarge); }
            // Cache keys do not include the size. Changing this after icons are cached keeps
            // returning icons of the old size until Clear is called.
            set { _bLarge = value; }
        }

        /// <summary>
        /// Whether the source of the files are local (on this computer) or the files don't really exist so make sure we get the entry for the file type.
        /// </summary>
        public bool FilesLocal
        {
            get { return (_bFilesLocal); }
            // When false, programs are keyed by extension too, so every .exe shares one icon
            // instead of each file's own.
            set { _bFilesLocal = value; }
        }

        // ===================================================

        /// <summary>
        /// Opens a closed folder system icon that does not need to be disposed by the caller.
        /// </summary>
        public IIconReference OpenSystemIcon_FolderClosed()
        {
            // The cached Icon stays owned by the cache. Disposing the returned handle only drops
            // its reference, and the Icon itself is freed by Clear.
            System.Drawing.Icon icon = FindSystemIcon(SystemIcons.IDI_FOLDER);

            if (icon != null)
            {
                return new IconHandleSystem(icon);
            }

            return null;
        }

        /// <summary>
        /// Opens an open folder system icon that does not need to be disposed by the caller.
        /// </summary>
        public IIconReference OpenSystemIcon_FolderOpen()
        {
	        System.Drawing.Icon icon = FindSystemIcon(SystemIcons.IDI_FOLDEROPEN);

	        if (icon != null)
	        {
		        return new IconHandleSystem(icon);
	        }

	        return null;
        }

        /// <summary>
        /// Retrieves an icon handle object that describes a given file. This may require the icon to be added to the cache.
        /// THE CALLER MUST DISPOSE THE RETURNED OBJECT!
        /// </summary>
        /// <param name="strFileName">The filename to retrieve the icon for</param>
        /// <returns>An icon handle</returns>
        public IIconReference OpenFileIcon(string strFileName)
        {
            // Each returned handle adds one to the entry's count. Once every handle is disposed,
            // the entry frees its icon and leaves the cache, so the next request loads it again.
            lock (_oLock)
            {
                IconEntry ieIcon = FindAddIconEntry(strFileName);

                if (ieIcon != null)
                {
                    return new IconHandleFile(ieIcon);
                }
            }

            return null;
        }

        /// <summary>
        /// Flushes all the cached icons
        /// </summary>
        public void Clear()
        {
            lock (_oLock)
            {
                foreach (IconEntry ie in new List<IconEntry>(_iecFileIcons))
                {
                    ie.Dispose();
                }

                _iecFileIcons.Clear();
            }

            foreach (KeyValuePair<SystemIcons, System.Drawing.Icon> de in _dictSysIcons)
            {
                de.Value.Dispose();
            }

            _dictSysIcons.Clear();
        }

        // ================================================
        // Private Stuff
        // ------------------------------------------------

        /// <summary>
        /// Retrieves a cached system icon. The icon is returned from cache or is added to the cache if not found.
        /// </summary>
        /// <param name="siCode">The code id of the icon to find</param>
        /// <returns>If successful, returns the cached icon</returns>
        private System.Drawing.Icon FindSystemIcon(SystemIcons siCode)
        {
            System.Drawing.Icon icon = null;

            // Each system icon is loaded once, at the size set when it is first requested.
            if (!_dictSysIcons.TryGetValue(siCode, out icon))
            {
                // Not cached, need to lookup and cache it
                icon = GetSystemIcon(siCode, _bLarge);

                _dictSysIcons.Add(siCode, icon);
            }

            return (icon);
        }

        /// <summary>
        /// Retrieves an icon entry from the cache. If it does not exist, it is added to the cache.
        /// </summary>
        /// <param name="strFileName">The icon entry to search for</param>
        /// <returns>If successful, returns the cached icon entry</returns>
        private IconEntry FindAddIconEntry(string strFileName)
        {
	        IconEntry ieFound = null;

	        // For programs, save the entry using the application name as the key
	        // Other programs use the cached entry for each file type to avoid a load of icons taking up memory. 
	        string strExt = Path.GetExtension(strFileName);
	        // Extensions are lower-cased so ".TXT" and ".txt" share one entry. A name without an
	        // extension is keyed by the empty string.
	        strExt = string.IsNullOrEmpty(strExt) ? string.Empty : strExt.ToLower();
	        // Local programs are keyed by the full name because each can carry its own icon:
	        // "a.exe" stays "a.exe", while "b.txt" is keyed ".txt". Keys compare case-sensitively,
	        // so names differing only in case get separate entries.
	        string strCacheName = _bFilesLocal && (strExt == ".exe" || strExt == ".scr" || strExt == ".msc") ? strFileName : strExt;

	        if (!_iecFileIcons.TryGetValue(strCacheName, out ieFound))
	        {
		        // Not cached, add it
		        ieFound = new IconEntry(this, strCacheName, _bLarge);
		        _iecFileIcons.Add(ieFound);
	        }

	        return ieFound;
        }

        /// <summary>
        /// Removes an icon entry from the cache
        /// </summary>
        /// <param name="ieRemove">The icon entry to remove</param>
        private void RemoveIconEntry(IconEntry ieRemove)
        {
            // Called by an IconEntry as it disposes itself, so the entry is not handed out again
            // after its icon is freed.
            _iecFileIcons.Remove(ieRemove);
        }

        // ==============================

        /// <summary>
        /// A type-safe wrapper around a icon.
        /// </summary>
        public class IconHandleSystem : IIconReference
        {
            /// <summary>
            /// Holds a borrowed reference only; the Icon belongs to the cache's system icon table.
            /// </summary>
            private System.Drawing.Icon _iconImage;

            /// <summary>
            /// Creates the object and increments the stored objects reference count.
            /// </summary>
            /// <param name="iconImage">The system image, for example: IDI_FOLDER  </param>
            internal IconHandleSystem(System.Drawing.Icon iconImage)
            {
                _iconImage = iconImage;
            }

            /// <summary>
            /// Dispose of the object
            /// </summary>
            public void Dispose()
            {
                _Dispose();
                GC.SuppressFinalize(this);
            }

            private void _Dispose()
            {
                // Only the reference is dropped; the Icon is not disposed here. From now on Image
                // throws ObjectDisposedException.
                _iconImage = null;
            }

            /// <summary>
            /// Make sure we dispose of the object
            /// </summary>
            ~IconHandleSystem()
            {
                _Dispose();
            }

            /// <summary>
            /// The actual icon image
            /// </summary>
            public System.Drawing.Icon Image
            {
                get
                {
                    if (_iconImage == null)
                    {
                        throw (new ObjectDisposedException("This icon has been disposed."));
                    }

                    return _iconImage;
                }
            }
        }

        /// <summary>
        /// A wrapper around an icon, to make sure that it is returned to the unmanaged pool we struct.
        /// </summary>
        public class IconHandleFile : IIconReference
        {
	        private IconEntry m_ieIcon;


	        /// <summary>
	        /// Creates the object and increments the stored objects reference count.
	        /// </summary>
	        /// <param name="iconImage">The icon entry from the cache</param>
	        internal IconHandleFile(IconEntry iconImage)
	        {
		        m_ieIcon = iconImage;
		        // Every IconHandleFile counts once in the entry. The matching decrement happens in
		        // Dispose or in the finalizer.
		        m_ieIcon._IncInstanceCount();
	        }

	        /// <summary>
	        /// Dispose of the object
	        /// </summary>
	        public void Dispose()
	        {
		        _Dispose();
		        GC.SuppressFinalize(this);
	        }

	        private void _Dispose()
	        {
		        lock (_oLock)
		        {
			        // decrement the instance counter, now that we are done
			        if (m_ieIcon != null)
			        {
				        m_ieIcon._DecInstanceCount();
			        }

			        // Clearing the reference keeps repeated Dispose calls from decrementing the count
			        // more than once.
			        m_ieIcon = null;
		        }
	        }

	        /// <summary>
	        /// Make sure we dispose of the object
	        /// </summary>
	        ~IconHandleFile()
	        {
		        _Dispose();
	        }

	        /// <summary>
	        /// The actual icon image
	        /// </summary>
	        public System.Drawing.Icon Image
	        {
		        get
		        {
			        if (m_ieIcon == null)
			        {
				        throw (new ObjectDisposedException("This icon has been disposed."));
			        }

			        return m_ieIcon.Image;
		        }
	        }
        }



        /// <summary>
        /// A collection (like a dictionary) for storing the icons within the cache
        /// </summary>
        internal class IconEntryCollection : KeyedCollection<string, IconEntry>
        {
	        /// <summary>
	        /// This function mirrows the regular 'TryGetValue' dictionary function, but does not require that a dictionary exists.
	        /// </summary>
	        public bool TryGetValue(string strName, out IconEntry ieOut)
	        {
		        // KeyedCollection creates its lookup dictionary only when the first item is added,
		        // so Dictionary is null while the collection is empty.
		        if (Dictionary != null)
		        {
			        return (Dictionary.TryGetValue(strName, out ieOut));
		        }

		        ieOut = null;
		        return false;
	        }

	        /// <summary>
	        /// Returns the name of the icon
	        /// </summary>
	        protected override string GetKeyForItem(IconEntry item)
	        {
		        // Name is readonly, so an entry's key never changes while it is in the collection.
		        return (item.Name);
	        }
        }

        //-------------------------------------------

        /// <summary>
        /// A single icon entry
        /// </summary>
        internal class IconEntry
        {
	        private IconCache _icParent;

	        /// <summary>
	        /// Name for this icon, for example the full path of a program or a file extension
	        /// </summary>
	        private readonly string _strName;

	        /// <summary>
	        /// Handle to the icon
	        /// </summary>
	        private System.Drawing.Icon _iconImage;

	        /// <summary>
	        /// Number of times the IconHandle class has requested the image
	        /// </summary>
	        private int _intInstCount;

	        /// <summary>
	        /// Creates the icon entry, and retreives the instance of hte cached icon from the shell interface
	        /// </summary>
	        /// <param name="icParent">Parent class that will care for this object</param>
	        /// <param name="strName">Name of the file to retrieve the icon for</param>
	        /// <param name="bLarge">True to retreive large images, false to use small ones</param>
	        internal IconEntry(IconCache icParent, string strName, bool bLarge)
	        {
		        System.Drawing.Icon iconHandle = GetFileIcon(strName, bLarge);

		        if (iconHandle != null)
		        {
			        _icParent = icParent;
			        _strName = strName;
			        // The clone is kept so the icon from GetFileIcon can be destroyed straight
			        // away. The entry owns only the clone.
			        _iconImage = (System.Drawing.Icon)(iconHandle.Clone());
			        _intInstCount = 0;

			        // Dispose of the original icon
			        User32.DestroyIcon(iconHandle.Handle);
		        }
		        else
		        {
			        throw (new FileLoadException("Could not load an icon for '" + strName + "'"));
		        }
	        }

	        /// <summary>
	        /// Disposes of the parent class
	        /// </summary>
	        internal void Dispose()
	        {
		        _Dispose();
		        GC.SuppressFinalize(this);
	        }

	        /// <summary>
	        /// A null image marks an entry already disposed, so repeat calls skip the cache removal
	        /// and the disposal.
	        /// </summary>
	        private void _Dispose()
	        {
		        // Dispose of the object, if not already done before
		        if (_iconImage != null)
		        {
			        // We have now disposed of this object, lets remove it from the cache so long as the cache still exists
			        if (_icParent != null)
			        {
				        _icParent.RemoveIconEntry(this);
			        }

			        // The parent is dropped after removal so the entry keeps no link to the cache.
			        _icParent = null;

			        _intInstCount = 0;
			        _iconImage.Dispose();
		        }

		        _iconImage = null;
	        }

	        /// <summary>
	        /// This is the the clean up function that is called by the garbage collection process
	        /// </summary>
	        ~IconEntry()
	        {
		        _Dispose();
	        }

	        /// <summary>
	        /// The name of the icon, used as the key
	        /// </summary>
	        public string Name
	        {
		        get { return (_strName); }
	        }

	        /// <summary>
	        /// The icon itself
	        /// </summary>
	        public System.Drawing.Icon Image
	        {
		        get { return (_iconImage); }
	        }

	        /// <summary>
	        /// Called by the IconHandle class to let us know that something is using this icon
	        /// </summary>
	        internal void _IncInstanceCount()
	        {
		        _intInstCount++;
	        }

	        /// <summary>
	        /// Called by the IconHandle class to let us know that something is done using this icon
	        /// </summary>
	        internal void _DecInstanceCount()
	        {
		        _intInstCount--;

		        // Reaching zero disposes the entry and removes it from the cache. The next request
		        // for the same key builds a new entry rather than reusing this one.
		        if (_intInstCount <= 0)
		        {
			        // we are nolonger using the image and the image instance counter is at 0
			        // now, lets get rid of this object
			        Dispose();
		        }
	        }
        }

        /// <summary>
        /// An icon must be returned as a reference type, so the caller can disposed of it. This interface describes the functionallity required by both a file and system icon. 
        /// </summary>
        public interface IIconReference : IDisposable
        {
            /// <summary>
            /// Returns the system icon
            /// </summary>
            System.Drawing.Icon Image { get; }
        }
    }
}
