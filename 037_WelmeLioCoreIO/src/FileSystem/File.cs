using System;
using System.Collections;
using System.IO;
using System.Text;

namespace WelmeLio.Core.IO.FileSystem
{
	/// <summary>
	/// A file represents anything that can be found the file system
	/// </summary>
	public class File : IComparable, ICloneable
	{
		#region Internal Types

		/// <summary>
		/// Size boundry values
		/// </summary>
		public struct SizeBoundry
		{
			/// <summary>
			/// Kilabyte boundry
			/// </summary>
			public const long KilaByte	= 1024;

			/// <summary>
			/// MegaByte boundry
			/// </summary>
			public const long MegaByte	= KilaByte * 1024;

			/// <summary>
			/// GigaByte boundry
			/// </summary>
			public const long GigaByte	= MegaByte * 1024;
		}

		/// <summary>
		/// Size boundry values
		/// </summary>
		public struct SizeBoundryF
		{
			/// <summary>
			/// Kilabyte boundry
			/// </summary>
			public const float KilaByte = 1024;

			/// <summary>
			/// MegaByte boundry
			/// </summary>
			public const float MegaByte = KilaByte * 1024;

			/// <summary>
			/// GigaByte boundry
			/// </summary>
			public const float GigaByte = MegaByte * 1024;
		}
		
		/// <summary>
		/// Provides control over the depth of the comparison
		/// </summary>
		public enum CompareDeapth
		{
			/// <summary>
			/// Compares file names only, case insensitively
			/// </summary>
			Name,
			
			/// <summary>
			/// Compares name, size, and date, case insensitively
			/// </summary>
			Shallow,
			
			/// <summary>
			/// Compares name, size, and at least one time, case insensitively
			/// </summary>
			Deep
		}
		
		/// <summary>
		/// Provides a bit mask for specific state/event flags
		/// </summary>
		[Flags]
		internal enum StateFlags	
		{
			/// <summary>
			/// Used when synchronising
			/// </summary>
			SyncMark		= 0x0001,

			/// <summary>
			/// This directory holds out-dated information
			/// </summary>
			NeedsRefresh	= 0x0002,
			
			/// <summary>
			/// Refresh pending, in case the device makes a re-entrant call
			/// </summary>
			RefreshPending	= 0x0004,
			
			/// <summary>
			/// The file is being deleted at the moment
			/// </summary>
			DeletePending	= 0x0008,

			/// <summary>
			/// The file is being renamed
			/// </summary>
			RenamePending	= 0x0010,

			/// <summary>
			/// The file is being updated
			/// </summary>
			UpdatePending	= 0x0020,

			/// <summary>
			/// The file is being moved
			/// </summary>
			MovePending		= 0x0040
		}
		#endregion
		
		#region Members
		
		/// <summary>
		/// Name of the file
		/// </summary>
		string						strName			= string.Empty;
		
		/// <summary>
		/// Parent directory, e.g. files, or subdirectories collection
		/// </summary>
		object						objParent;
		
		/// <summary>
		/// The current state of the file (Not simply file attributes)
		/// </summary>
		File.StateFlags				sfState;

		/// <summary>
		/// Size of the file
		/// </summary>
		long						lnSize;

		/// <summary>
		/// Date the file was created (Initially MinValue, must initialise)
		/// </summary>
		DateTime					dtCreationTime	= DateTime.MinValue;
		
		/// <summary>
		/// Last access time (Initially MinValue, must initialise)
		/// </summary>
		DateTime					dtLastAccessTime	= DateTime.MinValue;
		
		/// <summary>
		/// Last time the file was written to (Initially MinValue, must initialise)
		/// </summary>
		DateTime					dtLastWriteTime	= DateTime.MinValue;
		
		/// <summary>
		/// Attributes of the file
		/// </summary>
		FileAttributes				faAttributes;
		
		/// <summary>
		/// User data, reclaiming space lost by inheritance
		/// </summary>
		object						objTag;
		#endregion
		
		#region Construction
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public File()
		{
		}

		/// <summary>
		/// Optional constructor allowing the owner device to be specified
		/// </summary>
		/// <param name="devParent">Owner device</param>
		protected File(Device devParent)
		{
			// A parent of type Device marks this object as a root.
			objParent	= devParent;
		}

		/// <summary>
		/// Optional constructor allowing the owner directory to be specified
		/// </summary>
		/// <param name="dirParent">Owner directory</param>
		protected File(Directory dirParent)
		{
			// A null directory leaves the file unattached; Parent then returns null.
			objParent	= dirParent;
		}
		
		/// <summary>
		/// Copy constructor, used internally to provide a deep copy
		/// </summary>
		/// <param name="objParent">Parent Directory</param>
		/// <param name="fileCopy">Existing file to copy from</param>
		protected File(Directory objParent, File fileCopy) : this(objParent)
		{
			// Copy over the values
			strName			= fileCopy.strName;
			// Parent, state flags and Tag are not copied, so the copy starts detached and with
			// cleared flags.
			lnSize			= fileCopy.lnSize;
			// Times are copied so the copy compares equal to the original under every
			// CompareDeapth.
			dtCreationTime	= fileCopy.dtCreationTime;
			// Access time matters only to a Deep compare.
			dtLastAccessTime	= fileCopy.dtLastAccessTime;
			// Write time is the first time compared after size.
			dtLastWriteTime = fileCopy.dtLastWriteTime;
			// Directory.InitialiseState later adds the Directory attribute on top of this.
			faAttributes	= fileCopy.faAttributes;
		}
		#endregion

		#region Operations
		
		/// <summary>
		/// Typically used for sorting directories
		/// </summary>
		/// <param name="obj">File to compare</param>
		/// <returns>
		/// Less than zero–The current instance precedes obj in the sort order. Zero–This current 
		/// instance occurs in the same position in the sort order as obj. Greater than zero–The current 
		/// instance follows obj in the sort order</returns>
		public int CompareTo(object obj)
		{
			// Case insensitive compare
			return Compare(this, (File)obj, CompareDeapth.Deep);
		}
		
		/// <summary>
		/// Compares two files using member functions
		/// </summary>
		/// <param name="fileOne">File one to compare</param>
		/// <param name="fileTwo">File two to compare</param>
		/// <param name="cdDeapth">Filters the comparison</param>
		/// <returns>
		/// Less than zero–The fileOne instance precedes fileTwo in the sort order. Zero–This fileOne 
		/// instance occurs in the same position in the sort order as fileTwo. Greater than zero–The fileOne 
		/// instance follows fileTwo in the sort order</returns>
		public static int Compare(File fileOne, File fileTwo, CompareDeapth cdDeapth)
		{
			// Case insensitive compare
			int		fResult		= string.Compare(fileOne.strName, fileTwo.strName, true);
			
			// Name mode stops after the name; any other mode compares size next, so a larger file
			// sorts after a smaller one before times count.
			if (fResult == 0 && cdDeapth != CompareDeapth.Name)
			{
				// Get result from size
				fResult = fileOne.lnSize.CompareTo(fileTwo.lnSize);
	
				// Same size?
				if (fResult == 0)
				{					
					// Compare the last written time
					fResult = fileOne.dtLastWriteTime.CompareTo(fileTwo.dtLastWriteTime);

					// Same size & last write time
					if (fResult == 0 && cdDeapth >= CompareDeapth.Deep)
					{
						// Compare the last accesss time
						fResult = fileOne.dtLastAccessTime.CompareTo(fileTwo.dtLastAccessTime);
				
						// Fall back to the creation time
						if (fResult == 0)
						{
							// Creation time is the last tiebreak; only Deep gets this far.
							fResult = fileOne.dtCreationTime.CompareTo(fileTwo.dtCreationTime);
						}
					}
				}
			}
			
			// File match
			return fResult;		
		}
			
		/// <summary>
		/// Creates a deep copy of a file
		/// </summary>
		/// <returns></returns>
		public virtual object Clone()
		{
			// The copy has no parent, so it is not part of any tree until added.
			return new File(null, this);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the parent directory of this file
		/// </summary>
		public Directory Parent
		{
			// Null for a root, whose parent is a Device, and for a detached file.
			get { return objParent as Directory; }
		}

		/// <summary>
		/// Gets the  root device of this file
		/// </summary>
		public Device Root
		{
			// Walks parent links upward, so it costs one step per directory level.
			get
			{
				// A directory starts from itself so a root directory finds its own device.
				object	objDir		= this as Directory;
				
				// Iterate to the top
				objDir	= objDir == null ? objParent as Directory : objDir;

				// Stops at the first non-directory parent: a Device, or null when detached.
				while (objDir is Directory)
				{
					// Reads the private field directly, since Parent would return null at a
					// device.
					objDir	= ((Directory)objDir).objParent;
				}
				
				// Null when the tree is not attached to a device.
				return objDir as Device;
			}
		}

		/// <summary>
		/// The name of the file
		/// </summary>
		public string Name
		{
			// The setter goes through Rename, so the device and collection are told about the
			// change.
			get {return strName;}
			// Use _Name to change the stored name without notifying anything.
			set {Rename(value);}
		}

		/// <summary>
		/// Gets the extension of this file
		/// </summary>
		public string Extension
		{
			// Scans from the end, so the last dot wins: "a.tar.gz" gives ".gz".
			get
			{
				// Empty name skips the loop and returns an empty string.
				int		iEnd	= strName.Length;
				int		iDot	= iEnd;

				// The returned extension includes its dot.
				while (--iDot >= 0)
				{
					// First dot always filename extension
					char	thisChar	= strName[iDot];
				
					// Extension found, return it
					if (thisChar == '.')
					{
						// A trailing dot returns just ".".
						return strName.Substring(iDot, iEnd - iDot);
					}
					
					// Some path characters aren't valid, breakout early
					if (thisChar == Path.DirectorySeparatorChar 
					    || thisChar == Path.AltDirectorySeparatorChar
					    || thisChar == Path.VolumeSeparatorChar)
					{
						// A separator before any dot means the dot belongs to a directory part, so
						// there is no extension.
						break;
					}
				}

				// No extension found
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the full path to this file
		/// </summary>
		public string FullPath
		{
			// Includes the root device path and ends directories with a separator.
			get {return GetPath(true, false);}
		}

		/// <summary>
		/// Gets the internal path to this file
		/// </summary>
		public string InternalPath
		{
			// Leaves out the root directory name but still ends directories with a separator.
			get {return GetPath(false, false);}
		}

		/// <summary>
		/// Gets the file size
		/// </summary>
		public long Size
		{
			// Setting this does not notify the device.
			get {return lnSize;}
			set {lnSize = value;}
		}
		
		/// <summary>
		/// Gets a description of the file size, i.e. 10 bytes, 10.00 KB, 10.00 MB, or 10.00 GB.
		/// </summary>
		public string SizeDescription
		{
			// Example: 1536 bytes is "1.5 KB", since 1536 / 1024 = 1.5 and the #.## format drops
			// trailing zeros.
			get
			{
				// Bytes
				if (lnSize < SizeBoundry.KilaByte)
					return	string.Format("{0} bytes", lnSize);

				// Kilabytes
				if (lnSize < SizeBoundry.MegaByte)
					return	string.Format("{0:#.##} KB", lnSize / SizeBoundryF.KilaByte);

				// Megabytes
				if (lnSize < SizeBoundry.GigaByte)
					return	string.Format("{0:#.##} MB", lnSize / SizeBoundryF.MegaByte);

				// Gigabytes
				return	string.Format("{0:#.##} GB", lnSize / SizeBoundryF.GigaByte);
			}
		}

		/// <summary>
		/// Gets the time at which the file was created
		/// </summary>
		public DateTime CreationTime
		{
			// Only a Deep compare reads this, as a last tiebreak.
			get {return dtCreationTime;}
			set {dtCreationTime = value;}
		}
		
		/// <summary>
		/// Gets the last time that the file was accessed
		/// </summary>
		public DateTime LastAccessTime
		{
			// Only a Deep compare reads this.
			get {return dtLastAccessTime;}
			set {dtLastAccessTime = value;}
		}
		
		/// <summary>
		/// Gets the last file's contens were physically updated
		/// </summary>
		public DateTime LastWriteTime
		{
			// Shallow and Deep compare this after size.
			get {return dtLastWriteTime;}
			set {dtLastWriteTime = value;}
		}
		
		/// <summary>
		/// Gets of sets the file attributes
		/// </summary>
		public virtual FileAttributes Attributes
		{
			// Directory overrides the setter to keep the Directory attribute on.
			get {return faAttributes;}
			set {faAttributes = value;}
		}
		
		/// <summary>
		/// General purpouse reference
		/// </summary>
		public object Tag
		{
			// Not copied by Clone.
			get {return objTag;}
			set {objTag = value;}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Gets the complete file path of this file with flags to include the root
		/// and append a character to the path end to differentiate files from
		/// directories.
		/// </summary>
		/// <param name="bIncludeRoot">True to include the root device in the path</param>
		/// <param name="bDirAsFile">True to treat directories as files for the append
		/// directory separator character</param>
		/// <returns>The path represented in the form <code>Root/Dir/Dir/Name</code></returns>
		public string GetPath(bool bIncludeRoot, bool bDirAsFile)
		{
			// Build this path up by iterating backwards
			StringBuilder	strPath		= new StringBuilder();
			// Parents are found innermost first, so a stack reverses them into root-first order.
			Stack			stkPath		= new Stack();
			
			// Each Parent step stops at the root, since a root's parent is a Device and casts to
			// null.
			for (Directory dirIter = this.Parent; dirIter != null; dirIter = dirIter.Parent)
			{
				// Device could be null
				if (dirIter.IsRoot() == false || bIncludeRoot == true)
				{
					// The root directory's name is the device path, so it is pushed only when the
					// root is wanted.
					stkPath.Push(dirIter.Name);
				}
			}

			// Port to the builder
			while (stkPath.Count > 0)
			{
				// Each directory name gets a trailing separator before the next part.
				strPath.Append((string)stkPath.Pop());
				strPath.Append(Path.DirectorySeparatorChar);
			}

			// Add this file		
			strPath.Append(Name);
			
			// Example: directory "b" under root "C:" with the root included gives "C:\b\".
			if (this is Directory && bDirAsFile == false)
			{
				// Add ending separator
				strPath.Append(Path.DirectorySeparatorChar);
			}
			
			// A detached file with no parent returns just its name.
			return strPath.ToString();
		}

		/// <summary>
		/// Used to test the run-time type of a file
		/// </summary>
		/// <returns>True when a file is a directory, otherwise</returns>
		public bool IsDirectory()
		{
			// True for Directory and anything derived from it.
			return this is Directory;
		}
		
		/// <summary>
		/// Renames an exsisting file or directory, this function is called by the
		/// owner directory, and may lead to subclasses being 'prompted'
		/// </summary>
		/// <param name="strTo">Name to rename to</param>
		public virtual void Rename(string strTo)
		{
			// Only a root has a Device parent; renaming it changes the device path.
			if (objParent is Device)
			{
				// This is a device - the root of the tree
				// Communicate the path change to the device
				((Device)objParent).Path = strTo;
			}
			else if (Parent != null)
			{
				// Do the rename - the parent directory will talk to the device
				Parent.Files.Rename(this, strTo);
			}
			else
			{
				// A detached file is renamed in place with no notifications.
				strName = strTo;
			}
		}
		
		/// <summary>
		/// Moves an existing file or directory to another directory object
		/// </summary>
		public void Move(Directory dirDest)
		{
			// An attached file is moved through its collection so the device is told.
			if (Parent != null)
			{
				// Communicate the path changes to the device
				Parent.Files.Move(this, dirDest);
			}
			else
			{
				// Can't tell the device - it didn't make me
				dirDest.Files.Add(this);
			}
		}
		
		/// <summary>
		/// Delete the file, or directory, via the parent files collection, this notifies
		/// the device.
		/// </summary>
		public void Delete()
		{
			// Communicate the delete to the device
			if (Parent != null)
			{
				// A detached file has no collection, so Delete does nothing for it.
				Parent.Files.Delete(this);
			}
		}
		#endregion
		
		#region Internal Members

		/// <summary>
		/// Gets or sets the name of this file object
		/// </summary>
		internal string _Name
		{
			// Writes here skip the device and the collection index.
			get {return strName;}
			set {strName = value;}
		}	

		/// <summary>
		/// Gets or sets the owning object of this file
		/// </summary>
		internal object _Parent
		{
			// Changing this rewires the tree without updating any collection.
			get {return objParent;}
			set {objParent = value;}
		}

		/// <summary>
		/// Gets the state of this file object
		/// </summary>
		internal File.StateFlags _State
		{
			// The flags drive refresh and the pending-operation markers.
			get {return sfState;}
			set {sfState = value;}
		}
		
		/// <summary>
		/// Sets the state flags listed in the flags bit mask
		/// </summary>
		/// <param name="sfSet">Flag(s) to set on</param>
		internal void _SetFlags(File.StateFlags sfSet)
		{
			// Sets the given bits and leaves the others.
			sfState |= sfSet;
		}

		/// <summary>
		/// Resets the state flags listed in the flags bit mask
		/// </summary>
		/// <param name="sfSet">Flag(s) to set off</param>
		internal void _ResetFlags(File.StateFlags sfSet)
		{
			// Clears only the given bits.
			sfState &= ~sfSet;
		}
		
		/// <summary>
		/// Tests the supplied flags against the current state flags.
		/// </summary>
		/// <param name="sfSet">Flag(s) to test</param>
		/// <returns>True when any flag(s) in the mask are on</returns>
		internal bool _TestFlags(File.StateFlags sfSet)
		{
			// True when any bit of the mask is set, not all of them.
			return ((sfState & sfSet) > 0);
		}
		#endregion
	}
}
