using System;
using System.Runtime.Serialization;

namespace WelmeLio.Core.IO.FileSystem
{
	/// <summary>
	/// A device maintains the root directory, and is an intermediate to the fully
	/// qualified file-system.  Unless the class is sealed it requires that
	/// the methods that are 'physical' specific are overloaded.  These must call
	/// these base class methods to update the virtual file system.
	/// </summary>
	[Serializable]
	public class Device : ISerializable
	{
		#region Change Event Types

		/// <summary>
		/// Determines the capabilities of a device object
		/// </summary>
		[Flags]
		public enum	DeviceCaps
		{
			/// <summary>
			/// Can add files to the device
			/// </summary>
			Add			= 0x0001,

			/// <summary>
			/// Can create directories on the device
			/// </summary>
			CreateDir	= 0x0002,

			/// <summary>
			/// Can rename files/directories on the device
			/// </summary>
			Rename		= 0x0004,

			/// <summary>
			/// Can update directories, e.g. commit file contents
			/// </summary>
			Update		= 0x0008,
			
			/// <summary>
			/// Can delete files, and directories
			/// </summary>
			Delete		= 0x0010,

			/// <summary>
			/// Can move files, and directories
			/// </summary>
			Move		= 0x0020
		}
		
		/// <summary>
		/// Information descibing a file change
		/// </summary>
		public class FileChangeArgs : EventArgs
		{
			/// <summary>
			/// The type of action performed on the file
			/// </summary>
			public enum Action
			{
				/// <summary>
				/// File was added
				/// </summary>
				Added,
				
				/// <summary>
				/// A file was renamed, moved, or updated
				/// </summary>
				Changed,
				
				/// <summary>
				/// The file was deleted
				/// </summary>
				Deleted
			}

			/// <summary>
			/// The file that has been update
			/// </summary>
			File	fileChanged;

			/// <summary>
			/// The action performed on the file
			/// </summary>
			Action	actChange;

			/// <summary>
			/// Constructor specifying the file and action performed.
			/// </summary>
			public FileChangeArgs(Action actChange, File fileChanged)
			{
				// Arguments are kept as given; no copy is taken of the file.
				this.actChange	= actChange;
				this.fileChanged	= fileChanged;
			}
			
			/// <summary>
			/// Gets the file that generated this message
			/// </summary>
			public File File
			{
				// The file object itself, as it was after the change.
				get {return fileChanged;}
			}

			/// <summary>
			/// Gets the action that change the file
			/// </summary>
			public Action Change
			{
				// Renames, moves and updates all report Changed.
				get {return actChange;}
			}
		}
		
		/// <summary>
		/// Generic delegate for sending/recieving change updates for files i.e.
		/// add, delete, rename, update, move.
		/// </summary>
		public delegate void FileChangeEvent(object sender, FileChangeArgs fcaInfo);

		/// <summary>
		/// Provide a compile time value for a device's approximate storage level
		/// for the sake of on-demand or non-persistant operations.
		/// </summary>
		public enum Storage
		{
			/// <summary>
			/// The device is fast and online e.g. hard disk drive
			/// </summary>
			Online,
			
			/// <summary>
			/// The device is fast and near line e.g. a CD-Drive
			/// </summary>
			NearLine,

			/// <summary>
			/// The device is slow and offline e.g. network
			/// </summary>
			Offline
		}
		#endregion

		#region Members
		/// <summary>
		/// The root is created by this device and holds it as its parent.
		/// </summary>
		Directory				dirRoot;
		/// <summary>
		/// Not serialized, so it is lost across a round trip.
		/// </summary>
		string					strTitle;
		/// <summary>
		/// Serialized under the "Filter" key.
		/// </summary>
		FilterAcceptReject		farFilter;
		#endregion

		#region Events

		/// <summary>
		/// Event that notifies the class user when a command is about to be executed.
        /// This yields time for a GUI to be refreshed.
		/// </summary>
		public event EventHandler CommandExecuting;

		/// <summary>
		/// Notifies a class user that the device is currently committing file changes to
		/// stable storage.
		/// </summary>
		public event FileChangeEvent FileChange;
		#endregion
		
		#region Initialisation/Shutdown

		/// <summary>
		/// Setups the device root
		/// </summary>
		public Device()
		{
			// The root starts flagged NeedsRefresh, so the first Files access asks this device to
			// read it.
			dirRoot		= new Directory(this);		
			farFilter	= new FilterAcceptReject();
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Constructor for deserialization
		/// </summary>
		protected Device(SerializationInfo info, StreamingContext context)
		{
			// Deserialize the device
			dirRoot			= new Directory(this);
			// Setting Name on a root goes through Rename to the Path setter, which trims
			// separators and flags a refresh.
			dirRoot.Name	= info.GetString("Root");
			// The key names must match those written in GetObjectData.
			farFilter		= (FilterAcceptReject)info.GetValue("Filter", typeof(FilterAcceptReject));
		}
		/// <summary>
		/// Allow serialization
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Serialize the device
			info.AddValue("Root",	dirRoot.Name);
			// FilterAcceptReject must itself be serializable.
			info.AddValue("Filter",	farFilter);
		}
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Gets access to the device's file acceptance filter.
		/// </summary>
		public FilterAcceptReject Filter
		{
			// One shared instance; changes affect the device directly.
			get {return farFilter;}
		}
		
		/// <summary>
		/// The path to the root directory
		/// </summary>
		public string Path
		{
			// The root directory's name holds the device path.
			get { return dirRoot._Name; }
			// Throws on null, since TrimEnd is called on the value.
			set
			{
				// Trim any directory separators - it makes an unqualified filename
				// match easier
				string		strOut = value.TrimEnd(Directory.PathSeparators); 
				// A bare separator or a drive root such as "C:\" keeps its separator.
				if (strOut.Length == 0 || strOut.EndsWith(":"))
					strOut = value;
				
				// Refresh the root directory if the name is different
				if (dirRoot._Name != strOut)
				{
					// A changed path makes the cached tree stale, so the whole tree is flagged.
					dirRoot.NeedsRefresh(true);
				}
				
				// Set after the refresh flag; the refresh itself only happens at the next Files
				// access.
				dirRoot._Name = strOut;
			}
		}
		
		/// <summary>
		/// The title used in the treeview
		/// </summary>
		public virtual string Title
		{
			// Free text with no effect on paths.
			get { return strTitle; }
			set { strTitle = value; }
		}

		/// <summary>
		/// Gets the root directory of the device
		/// </summary>
		public Directory Root
		{
			// Never null; created in both constructors.
			get { return dirRoot; }
		}
		#endregion
		
		#region Virtual Interface

		#region Not Supported By Device
		
		/// <summary>
		/// Tells the caller this device's storage class
		/// </summary>
		public virtual Storage StorageType
		{
			// Subclasses override this; the base device reports Offline.
			get {return Storage.Offline;}
		}
		
		/// <summary>
		/// Tests device capabilities
		/// </summary>
		public virtual bool DeviceTestCaps(DeviceCaps dcTest)
		{
			// The base device supports nothing; subclasses must override to report capabilities.
			return false;
		}
		
		/// <summary>
		/// Called to close the device and perform any tidy-ups e.g. close file-handles.
		/// </summary>
		public virtual void DeviceClose()
		{
		}
		#endregion

		#region Event Notifications
		
		/// <summary>
		/// Notify the sub-class/user that the device is about to perform
		/// an important command
		/// </summary>
		protected internal virtual void OnCommandExecuting()
		{
			// Handlers run under the lock, so a handler that waits on another thread locking this
			// device can deadlock.
			lock (this)
			{
				// Checked and raised inside the lock so unsubscribing cannot race the call.
				if (CommandExecuting != null)
				{
					// Handlers run on the calling thread before the command.
					CommandExecuting(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Called when a file is added, deleted, renamed, updated, or moved
		/// </summary>
		protected internal virtual void OnFileChange(FileChangeArgs.Action actChange, File fileChanged)
		{
			// Not locked, unlike OnCommandExecuting.
			if (FileChange != null)
			{
				// A new args object is made for each call.
				FileChange(this, new FileChangeArgs(actChange, fileChanged));
			}
		}
		#endregion

		#endregion
		
		#region Internal Operations
		/// <summary>
		/// RefreshPending blocks CheckState from starting a second refresh while the subclass reads
		/// the directory.
		/// </summary>
		internal void PhysicalRefresh(Directory dirRefresh)
		{
			// Marks all children unseen, lets the subclass re-add or mark what exists, then drops
			// the rest.
			try
			{
				// Setup info objects, and read device		
				dirRefresh._SetFlags(File.StateFlags.RefreshPending);
				// Clearing SyncMark first means anything the subclass does not mark is treated as
				// gone.
				dirRefresh.Files._SetAllFlags(File.StateFlags.SyncMark, false);
				
				// Allow sub-class to read the device
				OnPhysicalRefresh(dirRefresh);

				// Remove whats not been 'marked' in this pass
				dirRefresh.Files._RemoveAllFlagged(File.StateFlags.SyncMark, false);
			}
			catch(Exception e)
			{
				// Forget marked files
				dirRefresh.Files._ResetAllFlags(File.StateFlags.SyncMark, false);
			
				// Rethrow the exception
				throw e;
			}
			finally
			{
				// Reset the flags on error/success
				dirRefresh._ResetFlags(File.StateFlags.RefreshPending | File.StateFlags.NeedsRefresh);
			}
		}
		
		/// <summary>
		/// Provides a device for making a physical refresh
		/// </summary>
		protected virtual void OnPhysicalRefresh(Directory dirRefresh)
		{
		}

		/// <summary>
		/// Adds a file to a directory, called by the collection wrapper
		/// </summary>
		/// <param name="dirParent">The parent directory</param>
		/// <param name="fileAdd">The file to add</param>
		internal void PhysicalAdd(Directory dirParent, File fileAdd)
		{
			// Add first then update lists
			OnPhysicalAdd(dirParent, fileAdd);
			// The collection is updated only after the subclass call returns, so a throw leaves it
			// unchanged.
			dirParent.Files._Add(fileAdd);
		}
		
		/// <summary>
		/// Provides a device for making a physical add
		/// </summary>
		protected virtual void OnPhysicalAdd(Directory dirParent, File fileAdd)
		{
		}

		/// <summary>
		/// Create a directory, call by the directory object
		/// </summary>
		/// <param name="dirParent">The parent of the new directory</param>
		/// <param name="strName">The directory name</param>
		internal void PhysicalCreateDirectory(Directory dirParent, string strName)
		{
			// Add first
			OnPhysicalCreateDirectory(dirParent, strName);
			// Only reached if the subclass does not throw.
			dirParent.Files._AddDir(strName);
		}
		
		/// <summary>
		/// Provides a device for making a physical directory create
		/// </summary>
		protected virtual void OnPhysicalCreateDirectory(Directory dirParent, string strName)
		{
		}

		/// <summary>
		/// Renames a file or directory object
		/// </summary>
		/// <param name="fileRename">The file to be renamed</param>
		/// <param name="strNewName">The new name of the file or directory</param>
		internal void PhysicalRename(File fileRename, string strNewName)
		{
			// The try is here so RenamePending is cleared even when the subclass throws.
			try
			{
				// Rename on-disk then update the collection
				Directory	dirParent	= fileRename.Parent;
			
				// The flag lets callers see a rename in progress during the subclass call.
				fileRename._SetFlags(File.StateFlags.RenamePending);

				// Runs before the collection is changed, so the old name is still in place here.
				OnPhysicalRename(fileRename, strNewName);

				// Update list
				if (dirParent != null)
				{
					// A detached file has no collection to update.
					dirParent.Files._Rename(fileRename, strNewName);
				}
			}
			finally
			{
				// Always cleared, whether or not the rename succeeded.
				fileRename._ResetFlags(File.StateFlags.RenamePending);
			}
		}
		
		/// <summary>
		/// Provides a device for making a physical rename
		/// </summary>
		protected virtual void OnPhysicalRename(File fileRename, string strNewName)
		{
		}
		
		/// <summary>
		/// Provides a mechanism for attribute/metadata writes to be carried out
		/// </summary>
		internal void PhysicalUpdate(File fileUpdate)
		{
			// Nothing is flagged or updated here; only the subclass acts.
			OnPhysicalUpdate(fileUpdate);
		}
		
		/// <summary>
		/// Provides a device for making a physical write - typicaly attributes
		/// </summary>
		protected virtual void OnPhysicalUpdate(File fileUpdate)
		{
		}

		/// <summary>
		/// Moves a file from one directory subtree to another
		/// </summary>
		/// <param name="fileMove">The file to be moved</param>
		/// <param name="dirDest">The destination directory</param>
		internal void PhysicalMove(File fileMove, Directory dirDest)
		{
			// MovePending is cleared in finally even if the subclass throws.
			try
			{
				// Read before the move so the old parent's collection can drop the file.
				Directory	dirParent	= fileMove.Parent;
			
				// The flag is set for the duration of the subclass call.
				fileMove._SetFlags(File.StateFlags.MovePending);				

				// Move first then update lists
				OnPhysicalMove(fileMove, dirDest);

				// Update lists
				if (dirParent != null)
				{
					// Remove before add, so the file is never in two collections at once.
					dirParent.Files._Unlink(fileMove);
					// Not reached for a detached file, so it is never added to dirDest here.
					dirDest.Files._Add(fileMove);
				}
			}
			finally
			{
				// Always cleared, whether or not the move succeeded.
				fileMove._ResetFlags(File.StateFlags.MovePending);
			}
		}
	
		/// <summary>
		/// Provides a device for making a physical move
		/// </summary>
		protected virtual void OnPhysicalMove(File fileMove, Directory dirDest)
		{
		}
		
		/// <summary>
		/// Deletes a file, and all of it's children from the device
		/// </summary>
		/// <param name="fileDelete">The file to be deleted</param>
		internal void PhysicalDelete(File fileDelete)
		{
			// DeletePending is cleared in finally even if the subclass throws.
			try
			{
				// Read first so the file can be removed after the subclass call.
				Directory	dirParent	= fileDelete.Parent;
			
				// The flag is set for the duration of the subclass call.
				fileDelete._SetFlags(File.StateFlags.DeletePending);

				// Delete first, then update lists
				OnPhysicalDelete(fileDelete);
				
				// Remove from list
				if (dirParent != null)
				{
					// Children go with the removed directory; they are not removed one by one.
					dirParent.Files._Remove(fileDelete);
				}
			}
			finally
			{
				// Always cleared, whether or not the delete succeeded.
				fileDelete._ResetFlags(File.StateFlags.DeletePending);
			}
		}
		
		/// <summary>
		/// Provides a device for making a physical delete
		/// </summary>
		protected virtual void OnPhysicalDelete(File fileDelete)
		{
		}

		#endregion
		
		#region File Collection Helpers
		
		/// <summary>
		/// Collection can call this protected member, since collection
		/// is a friend not sub-class.
		/// </summary>
		protected bool AddFileToCollection(FileCollection fcTarget, File fileAdd)
		{
			// Skips the device hooks; the result is whatever the collection's _Add reports.
			return fcTarget._Add(fileAdd);
		}
		#endregion
    }
}
