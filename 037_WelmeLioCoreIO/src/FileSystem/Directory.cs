using System;
using System.Collections;
using System.IO;

namespace WelmeLio.Core.IO.FileSystem
{
	/// <summary>
	/// A directory is a collecion of files
	/// </summary>
	public class Directory : File
	{
		#region Delimiter Path
		/// <summary>
		/// Possible delimiters for a string path.
		/// </summary>
		public static char[]	PathSeparators	=
									new char[]{
									Path.DirectorySeparatorChar,
									Path.AltDirectorySeparatorChar };
		#endregion
		#region Members

		/// <summary>
		/// 'Child' files.
		/// </summary>
		FileCollection				fcChildren;

		#endregion

		#region Construction		
		/// <summary>
		/// Default constructor
		/// </summary>
		public Directory() : base((Directory)null)
		{
			// The collection is created before InitialiseState so the flags are in place for the
			// first access.
			fcChildren		= new FileCollection(this);

			// Creating in-memory only
			InitialiseState();
		}

		/// <summary>
		/// Optional constructor allowing a owner device to be specified
		/// </summary>
		/// <param name="devParent">Parent device of this root directory</param>
		protected internal Directory(Device devParent) : base(devParent)
		{
			// A root of this device; it refreshes through the device on first access.
			fcChildren		= new FileCollection(this);

			// Sets NeedsRefresh so the first Files access reads the device.
			InitialiseState();		
		}
			
		/// <summary>
		/// Optional constructor allowing a owner directory to be specified
		/// </summary>
		/// <param name="dirParent">Parent directory of this new subdirectory</param>
		protected internal Directory(Directory dirParent) : base(dirParent)
		{
			// The new directory holds a parent link but is not added to that parent's collection.
			fcChildren		= new FileCollection(this);	
			
			// Sets NeedsRefresh; it takes effect only once the tree reaches a device.
			InitialiseState();			
		}

		/// <summary>
		/// Optional constructor allowing a owner directory to be specified
		/// </summary>
		/// <param name="dirParent">Parent directory of this new subdirectory</param>
		/// <param name="strName">Name of the subdirectory</param>
		protected internal Directory(Directory dirParent, string strName) : base(dirParent)
		{
			// _Name is used so the name is set without going through Rename.
			fcChildren		= new FileCollection(this);
			// Not added to the parent's collection here.
			_Name			= strName;
			
			// Sets NeedsRefresh so the contents are read on first access.
			InitialiseState();		
		}
		
		/// <summary>
		/// Duplicates an existing directory - this is the only constructor
		/// with write access to the parent of this object.
		/// </summary>
		/// <param name="dirParent">The parent directory</param>
		/// <param name="fileCopy">The existing directory</param>
		protected internal Directory(Directory dirParent, File fileCopy) : base(dirParent, fileCopy)
		{	
			// Children are not copied; the copy starts empty.
			fcChildren	= new FileCollection(this);

			// The copy is flagged NeedsRefresh but has no device, so no refresh runs.
			InitialiseState();
		}

		/// <summary>
		/// Creates a copy of this directory
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Copy ctor
			return new Directory(null, (File)this);
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets the child files collection
		/// </summary>
		public FileCollection Files
		{
			// Every read can trigger a device refresh, so counts can change between reads.
			get
			{
				// Checks if the files collection is stale
				CheckState();

				// Returns the live collection, not a copy.
				return fcChildren;
			}
		}

		/// <summary>
		/// Gets or sets the directory's file attributes
		/// </summary>
		public override FileAttributes Attributes
		{
			// Reads return the stored value, which always has the Directory bit.
			get
			{
				return base.Attributes;
			}
			// Callers cannot clear the Directory bit through this property.
			set
			{
				// Force this attribute on at all times
				value |= FileAttributes.Directory;
				
				// The value here always has the Directory bit set.
				base.Attributes = value;
			}
		}
		#endregion
		
		#region Operations
		
		/// <summary>
		/// Creates a subdirectory with the specified name in this directory
		/// </summary>
		/// <param name="strName">Name of the directory to create</param>
		public void CreateSubSirectory(string strName)
		{
			// Null when the tree is not attached to a device.
			Device dev = Root;
			
			// Check the file is up to date
			CheckState();

			// With a device, the subclass creates the directory before the collection is changed.
			if (dev != null)
			{
				// A subclass that throws leaves the collection unchanged.
				dev.PhysicalCreateDirectory(this, strName);
			}
			else
			{
				// Without a device, the directory is created in memory only.
				fcChildren._AddDir(strName);
			}
		}
		
		/// <summary>
		/// Renames this directory handles the special case of the root
		/// directory, since it has no parent.  For root directory the
		/// operation is redirected to the device. 
		/// </summary>
		/// <param name="strTo">The name to rename to</param>
		public override void Rename(string strTo)
		{
			// A root's parent is a Device, so the cast below holds.
			if (IsRoot() == true)
			{
				// This is a device - the root of the tree
				// Communicate the path change to the device
				((Device)_Parent).Path = strTo;
			}
			else
			{
				// For non-root directories the default handles
				// the request as desired
				base.Rename(strTo);
			}
		}
		
		/// <summary>
		/// Converts a string path into a file object relative to this directory.
		/// </summary>
		/// <param name="strPath">The string to convert</param>
		/// <returns>The file found with a matching path</returns>
		public File FromPath(string strPath)
		{
			// Stays null for an empty path or one made only of separators.
			File		fileFound	= null;
			// Stops when a part names a file or is not found, since the as-cast gives null.
			Directory	dirIter		= this;

			// Path shouldn't contain file (only directories), but it will cope....
			string[]	astrDir		= strPath.Split(PathSeparators);
			
			// Iterate across the directories in the supplied path
			for (int i = 0; dirIter != null && i < astrDir.Length; ++i)
			{
				// Empty parts are skipped
				if (astrDir[i].Length > 0)
				{
					// Find this level
					fileFound	= dirIter.Files[astrDir[i]];

					// Continue next from here
					dirIter		= fileFound as Directory;
				}
			}

			// A failed lookup at any level gives null; a file in the middle of the path ends the
			// walk.
			return fileFound;
		}
		
		/// <summary>
		/// Indicates that the contents of this directory are out-of-date
		/// </summary>
		/// <param name="bForce">Forced the directory to logically re-open,
		/// thus updating the collection.</param>
		public void Refresh(bool bForce)
		{
			// Without force, only a directory already flagged is refreshed.
			if (bForce == true)
			{
				// Refresh regardless of upnext flag
				_SetFlags(File.StateFlags.NeedsRefresh);
			}
			
			// Now check the state
			CheckState();
		}

		/// <summary>
		/// Indicates that this directory, and subdirectories should be refreshed
		/// during the next Refresh call.  Setting the bRecurse parameter will
		/// flag all child directories.
		/// 
		/// Note: The up-next refresh flag is used, so moving a directory in a designated
		/// refresh area will not refresh the subdirectories of the flagged dir.
		/// </summary>
		/// <param name="bRecurse">Flag all subdirectories to refresh during their
		/// next refresh.</param>
		public void NeedsRefresh(bool bRecurse)
		{
			// Affects this directory & subdirectory
			_SetFlags(File.StateFlags.NeedsRefresh);

			// Subdirectories are only flagged; they refresh on their own next access.
			if (bRecurse == true)
			{
				// Perform on all subdirectories
				fcChildren._SetAllFlags(File.StateFlags.NeedsRefresh, bRecurse);
			}
		}
		
		/// <summary>
		/// Gets an array of the files in this directory
		/// </summary>
		/// <returns>An array of files found in this directory</returns>
		public File[] GetFiles()
		{
			// Get a full listing
			File[]	afileFiles;
			// The array is sized from FileCount, so it relies on that count matching the plain
			// files in the collection.
			int		iOut	= 0;
			
			// Check the trees valid
			CheckState();
			// Sized after CheckState so the count reflects the refreshed contents.
			afileFiles		= new File[fcChildren.FileCount];
			
			// Iterate the children
			foreach (File fileIter in fcChildren)
			{
				// Only plain files
				if (fileIter.IsDirectory() == false)
				{
					// Only plain files are stored.
					afileFiles[iOut++]	= fileIter;
				}
			}
			
			// Copy the array
			return	afileFiles;
		}
		
		/// <summary>
		/// Gets an array of the subdirectories in this directory
		/// </summary>
		/// <returns>An array of directories found in this directory</returns>
		public Directory[] GetDirectories()
		{
			// Get a full listing
			Directory[]	adirDirs;
			// The array is sized from DirectoryCount.
			int			iOut	= 0;
			
			// Check the trees valid
			CheckState();
			// Sized after CheckState so the count reflects the refreshed contents.
			adirDirs		= new Directory[fcChildren.DirectoryCount];
			
			// Iterate the children
			foreach (File fileIter in fcChildren)
			{
				// Only directories
				if (fileIter.IsDirectory() == true)
				{
					// The cast holds since IsDirectory tests the type.
					adirDirs[iOut++]	= (Directory)fileIter;
				}
			}
			
			// Copy the array
			return	adirDirs;
		}

		/// <summary>
		/// Gets an array of the files in this directory filtered by a filter
		/// </summary>
		/// <param name="farFilter">Reject/accept filter</param>
		/// <param name="bIncludeDirs">True to include directories</param>
		/// <returns>An array of files found in this directory</returns>
		public File[] GetFiles(FilterAcceptReject farFilter, bool bIncludeDirs)
		{
			// Parse the directory based on the supplied filters
			ArrayList	fileFiles		= new ArrayList();
			
			// Check the trees valid
			CheckState();
			
			// A new list is built, so later collection changes do not affect the result.
			foreach (File fileIter in fcChildren)
			{
				// Skip directories unless requested
				if (fileIter.IsDirectory() == false || bIncludeDirs == true)
				{
					// Directories are also tested by the filter when included.
					if (farFilter.TestFile(fileIter) == true)
					{
						// Order follows the collection.
						fileFiles.Add(fileIter);
					}
				}
			}
			
			// Copy the array
			return (File[])fileFiles.ToArray(typeof(File));
		}
		
		/// <summary>
		/// Used to qualify whether this file is a root directory
		/// </summary>
		/// <returns>True when this directory is the root subdirectory</returns>
		public bool IsRoot()
		{
			// Detached directories, with a null parent, are not roots.
			return _Parent is Device;
		}
		#endregion

		#region Internal Operations
		
		/// <summary>
		/// Gets access to the child files collection, by bypassing the state
		/// checking of this directory.
		/// </summary>
		internal FileCollection _Children
		{
			// Skips CheckState, so no refresh is triggered; used from refresh code to avoid
			// re-entry.
			get {return fcChildren;}
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Sets up the object based on whether is user-created or persistant
		/// </summary>
		private void InitialiseState()
		{
			// Must always refect as directory...
			base.Attributes	|= FileAttributes.Directory;

			// Check the state before accessing to ensure the collection is up-to-date
			_SetFlags(StateFlags.NeedsRefresh);
		}

		/// <summary>
		/// checks if the directory has pending operations, and delegates state change
		/// operations to the devices
		/// </summary>
		private void CheckState()
		{
			// Refreshes only when NeedsRefresh is set and RefreshPending is not, so a read during
			// a refresh does not start another one.
			if ((_State & (StateFlags.NeedsRefresh | StateFlags.RefreshPending)) == StateFlags.NeedsRefresh)
			{
				// A detached directory keeps its flag and refreshes once it reaches a device.
				Device dev = Root;

				// Refresh
				if (dev != null)
				{
					// PhysicalRefresh clears NeedsRefresh even when it throws, so a failed refresh
					// is not retried automatically.
					dev.PhysicalRefresh(this);
				}
			}
		}
		#endregion
	}
}
