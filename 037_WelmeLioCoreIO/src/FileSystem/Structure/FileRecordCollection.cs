using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.Events;
using WelmeLio.Core.IO.FileSystem.Operation;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
	/// <summary>
	/// This collection model is used by Directory to house it's files and directories. 
	/// It 'layers up'(gets its root from its owner) in order to reach the 'DirctoryRoot' and get its operation. 
	/// It has two modes: logical, or operationally physical. If the file system root has storage model, then it will allow (internal) operations so that it physical coincides with the model.
	/// The DirectoryRoot class is the interface point, with this class doing much of the work.
	/// Other classes in this namespace are directory model observers and so respond based on how they are programed.
	/// 
	/// Notes: This class does not check security access of files, particulary, security is based on the directory objects ability to store particular filenames.
	/// </summary>
	public class FileRecordCollection : IEnumerable<FileRecord>
	{
		/// <summary>
		/// Set once at construction; Root is reached through this owner, so a null owner leaves
		/// Root null and every public operation then fails on dirRoot.HasStorage.
		/// </summary>
		private readonly DirectoryRecord _dirOwner;///The directory that owns this file collection
		/// <summary>
		/// Keyed by record Name, so index order is the sorted name order that Comparer walks in
		/// step and that this[int] exposes.
		/// </summary>
		private readonly SortedList<string, FileRecord> _lstFiles;///Contains the collection of files
		/// <summary>
		/// Kept in step with _lstFiles by every add and remove here, so FileCount plus
		/// DirectoryCount equals Count.
		/// </summary>
		private int _nFileCount;///number of files, actual files (not directories)
		private int _nDirCount;///count of directories being held
		
		internal FileRecordCollection(DirectoryRecord dirOwner)
		{
			_dirOwner = dirOwner;
			_lstFiles = new SortedList<string, FileRecord>();
		}
		
		public int Count
		{
			get
			{
				return _lstFiles.Count;
			}
		}
		
		public int FileCount
		{
			get
			{
				return _nFileCount;
			}
		}
		
		public int DirectoryCount
		{
			get
			{
				return _nDirCount;
			}
		}
		
		#region implements IEnumerable;IEnumerable<FileRecord>
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _lstFiles.Values.GetEnumerator();
		}
		
		IEnumerator<FileRecord> IEnumerable<FileRecord>.GetEnumerator()
		{
			return _lstFiles.Values.GetEnumerator();
		}
		
		#endregion
		
		public FileRecord this[int nIndex]
		{
			get
			{
				return _lstFiles.Values[nIndex];
			}
		}
		
		public FileRecord this[string key]
		{
			get
			{
				return _lstFiles[key];
			}
		}
		
		/// <summary>
		/// Add files. Note: Even though not explicit, this also implies an overwrite, same as adding a used index or existing key. 
		/// To create a directory to make sure you maintain a model you can do so through the directory directly or use DirectoryRecord.CreateFolder.
		/// </summary>
		public void Add(FileRecord fileAdd)
		{
			// With storage, the root performs the physical add and is expected to call back into
			// _Add; without storage the model is changed directly.
			DirectoryRoot dirRoot = Root;
			if (dirRoot.HasStorage == true)
			{
				dirRoot.PhysicalAdd(_dirOwner, fileAdd);
			} else {
				_Add(fileAdd);
			}
		}

		/// <summary>
		/// Notes: Moves with the same objects do nothing unless a new name is specified. <br />
		/// Renaming the file in place is a rename.
		/// </summary>
		///<param name="fileRename">The file we are going to rename</param>
		///<param name="strTo">The name we are changing the file to, i.e. Rename the file _fFFF_file.txt to File.txt</param>
		public void Rename(FileRecord fileRename, string strTo)
		{
			if (IsMine(fileRename))
			{
				DirectoryRoot dirRoot = Root;
				if (dirRoot.HasStorage == true)
				{
					dirRoot.PhysicalRename(fileRename, strTo);
				}
				else
				{
					_Rename(fileRename, strTo);
				}
			}
		}

		
		public void Delete(FileRecord fileDelete)
		{
			if (IsMine(fileDelete))
			{
				DirectoryRoot dirRoot = Root;
				// A directory's children are deleted first, so each child raises its own events
				// before the directory itself goes.
				DirectoryRecord _dirCast = DirectoryCast(fileDelete);
				if (_dirCast != null)
				{
					_dirCast.Files.DeleteAll(true);
				}
				if (dirRoot.HasStorage == true)
				{
					dirRoot.PhysicalDelete(fileDelete);
				}
				else
				{
					_Remove(fileDelete);
				}
			}
		}
		
		public void DeleteAll(bool bRecurse)
		{
			DirectoryRoot dirRoot = Root;
			// Popping from stacks deletes in reverse sorted order, and keeps deletion away from
			// the list while its indexes are being read.
			Stack<FileRecord> _stackFiles = new Stack<FileRecord>();
			Stack<DirectoryRecord> _stackDirs = new Stack<DirectoryRecord>();
			//segregate files and dirs.
			for (int x = 0; x < _lstFiles.Count; x++)
			{
				FileRecord _f = _lstFiles.Values[x];
				if (_f.IsDirectory() == true)
				{
					_stackDirs.Push(_f as DirectoryRecord);
				}
				else
				{
					_stackFiles.Push(_f);
				}
			}
			//delete the files first.
			while (_stackFiles.Count > 0)
			{
				if (dirRoot.HasStorage == true)
				{
					dirRoot.PhysicalDelete(_stackFiles.Pop());
				}
				else
				{
					_Remove(_stackFiles.Pop());
				}
			}
			//now delete the directories.
			while (_stackDirs.Count > 0)
			{
				FileRecord _file = _stackDirs.Pop();
				if (bRecurse == true)
				{
					DirectoryRecord _dirCast = DirectoryCast(_file);
					if (_dirCast != null)
					{
						_dirCast.Files.DeleteAll(bRecurse);
					}
				}
				if (dirRoot.HasStorage == true)
				{
					dirRoot.PhysicalDelete(_file);
				} else {
					_Remove(_file);
				}
			}
		}

		/// <summary>
		/// Notes: A move in place is the same as a Move with a new name.
		/// </summary>
		///<param name="dirDest">the new location for the file</param>
		public void Move(FileRecord fileMove, DirectoryRecord dirDest)
		{
			Move(fileMove, dirDest, null);
		}
		
		/// <summary>
		/// Notes: Moves with the same objects do nothing unless a new name is specified
		/// </summary>
		///<param name="dirDest">the new location for the file</param>
		///<param name="strNewName">rename the file src = c:\foo.txt newName = c:\bar.txt</param>
		public void Move(FileRecord fileMove, DirectoryRecord dirDest, string strNewName)
		{
			if (IsMine(fileMove))
			{
				// A move to the owning directory with no new name is a no-op; a new name turns it
				// into a rename in place.
				if (dirDest != _dirOwner || string.IsNullOrEmpty(strNewName) == false)
				{ //avoid a move to the same place with no new name.
					DirectoryRoot dirRoot = Root;
					if (dirRoot.HasStorage == true)
					{//some actual work to do with the file system.
						dirRoot.PhysicalMove(fileMove, dirDest, strNewName);
					} else {//just in mem (logic) manipulations.
						// Removal clears _Parent, and the destination's _Add sets it again, so
						// IsMine holds for the destination afterwards.
						_Unlink(fileMove);
						if (string.IsNullOrEmpty(strNewName) == false)
						{
							// The name is changed while the record is in neither list, so no
							// sorted key goes stale.
							fileMove.Name = strNewName;
						}
						dirDest._Children._Add(fileMove);
					}
				}
			}
		}

		/// <summary>
		/// Notes: Copys with the same objects do nothing unless a new name is specified.
		/// </summary>
		///<param name="dirDest">the new location for the file</param>
		public void Copy(FileRecord fileCopy, DirectoryRecord dirDest)
		{
			Copy(fileCopy, dirDest, null);
		}
		
		/// <summary>Copy src to dirDest. </summary>
		///<param name="dirDest">the new location for the file</param>
		///<param name="strNewName">rename the file src = c:\foo.txt newName = c:\bar.txt</param>
		public void Copy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName)
		{
			if (IsMine(fileCopy))
			{
				// Same rule as Move: copying onto the owner with no new name does nothing, since
				// it would only overwrite the original.
				if (dirDest != _dirOwner || string.IsNullOrEmpty(strNewName) == false)
				{ //avoid a move to the same place
					DirectoryRoot dirRoot = Root;
					if (dirRoot.HasStorage == true)
					{//some actual work to do with the file system.
						dirRoot.PhysicalCopy(fileCopy, dirDest, strNewName);
					} else {//just in mem (logic) manipulations.
						// A clone is added instead of the source so the original record stays
						// owned by this collection.
						FileRecord fileCloned = (FileRecord)fileCopy.Clone();
						if (string.IsNullOrEmpty(strNewName) == false)
						{
							fileCloned.Name = strNewName;
						}
						dirDest._Children._Add(fileCloned);
					}
				}
			}
		}


		public FileRecord GetByIndex(int nIndex)
		{
			return this[nIndex];
		}
		
		public bool Contains(string key)
		{
			return _lstFiles.ContainsKey(key);
		}
		
		public bool Contains(FileRecord value)
		{
			// Matches by name only, so a different record with the same name also counts as
			// contained.
			return _lstFiles.ContainsKey(value.Name);
		}

		public int IndexOfFile(string key)
		{
			return _lstFiles.IndexOfKey(key);
		}
		
		public int IndexOfFile(FileRecord value)
		{
			return _lstFiles.IndexOfKey(value.Name);
		}
		
		/// <summary>
		/// This calls clear, the reason is to help with model where the client is directly referencing. Called directly, creates unintended default parameter state.
		/// </summary>
		public void Clear()
		{
			// Always recursive, so every descendant raises Deleting and Deleted events.
			_Clear(true);
		}
		
		#region Internal Operational methods ... 
		
		internal void _SetAllFlags(StateFlags sfSet, bool bRecurse)
		{
			for (int nIndex = 0; nIndex < _lstFiles.Count; nIndex++)
			{
				FileRecord _f = _lstFiles.Values[nIndex];
				_f._SetFlags(sfSet);
				if (bRecurse == true)
				{
					FileRecordCollection _c = RecursionCast(_f);
					if (_c != null)
					{
						_c._SetAllFlags(sfSet, bRecurse);
					}
				}
			}
		}

		internal void _ResetAllFlags(StateFlags sfReset, bool bRecurse)
		{
			for (int nIndex = 0; nIndex < _lstFiles.Count; nIndex++)
			{
				FileRecord _f = _lstFiles.Values[nIndex];
				_f._ResetFlags(sfReset);
				if (bRecurse == true)
				{
					FileRecordCollection _c = RecursionCast(_f);
					if (_c != null)
					{
						_c._ResetAllFlags(sfReset, bRecurse);
					}
				}
			}
		}

		internal void _RemoveAllFlagged(StateFlags sfCheck, bool bRecurse)
		{
			int nIndex = 0;
			// The index only advances when nothing was removed, because _Remove(nIndex) shifts the
			// next entry down into the same slot.
			while (nIndex < _lstFiles.Count)
			{
				FileRecord _f = _lstFiles.Values[nIndex];
				if (_f._TestFlags(sfCheck) == true)
				{
					_Remove(nIndex);
				}
				else
				{
					if (bRecurse == true)
					{
						FileRecordCollection _c = RecursionCast(_f);
						if (_c != null)
						{
							_c._RemoveAllFlagged(sfCheck, bRecurse);
						}
					}
					nIndex++;
				}
			}
		}


		internal bool _Add(FileRecord fileNew)
		{
			bool bAdded = false;
			// Without storage every record passes; with storage the root's Filter decides, and a
			// rejected record is dropped with no event.
			if (FilterFile(fileNew) == true)
			{
				//not worried about resetting attributes but will just overwrite existing ones.
				FileRecord _filePreferred = fileNew;
				// A plain FileRecord whose attributes carry the Directory flag is wrapped as a
				// DirectoryRecord, so IsDirectory and RecursionCast treat it as a directory.
				if (fileNew.IsDirectory() == false && (fileNew.Attributes & FileAttributes.Directory) != 0)
				{//make a proper native DirectoryRecord
					_filePreferred = new DirectoryRecord(_dirOwner, fileNew);
				}
				int nIndex = _lstFiles.IndexOfKey(fileNew.Name);
				FileRecord _exists = null;
				if (nIndex >= 0)
				{//key exists, if matching types, don't destroy. 
					_exists = _lstFiles.Values[nIndex];
					// A file and a directory with the same name cannot be merged, so the old entry
					// is dropped without events and the new one is inserted.
					if (_exists.IsDirectory() != _filePreferred.IsDirectory())
					{ //need to reverse removal. 
						_lstFiles.RemoveAt(nIndex);
						if (_exists.IsDirectory() == true)
						{
							_nDirCount--;
						}
						else
						{
							_nFileCount--;
						}
						_exists = null;
					}
				}
				// For the same name and kind, the existing record is kept and only its properties
				// are copied, so references held by callers stay valid.
				if (_exists == null)
				{//if adding files it is an insert or new only dirs after above.
					_lstFiles.Add(_filePreferred.Name, _filePreferred);
					_exists = _filePreferred;
					if (_exists.IsDirectory() == true)
					{//adding either a file or a dir 2 state only
						_nDirCount++;
					}
					else
					{
						_nFileCount++;
					}
					bAdded = true;
				}
				else
				{//overwrite some properties. 
					FireFileChangeEvent(FileChangeArgs.Action.Changeing, _exists);
					// Only a directory whose compared values differ is marked to be rescanned.
					if (_exists.IsDirectory() == true && _exists.CompareTo(_filePreferred) != 0)
					{//directory lazy cache reset as appropriate.
						_exists._SetFlags(StateFlags.NeedsRefresh);
					}
					_exists.Size = _filePreferred.Size;
					_exists.Attributes = _filePreferred.Attributes;
					_exists.LastAccessTime = _filePreferred.LastAccessTime;
					_exists.CreationTime = _filePreferred.CreationTime;
					_exists.LastWriteTime = _filePreferred.LastWriteTime;
				}
				//setup parent, clear sync mark and then message the change event
				_exists._Parent = _dirOwner; //ensure parent is properly set
				// Clearing SyncMark marks the entry as seen, presumably so _RemoveAllFlagged does
				// not sweep it later.
				_exists._ResetFlags(StateFlags.SyncMark);
				FireFileChangeEvent(((bAdded ? FileChangeArgs.Action.Added : FileChangeArgs.Action.Changed)), _exists);
			}
			return bAdded;
		}

		internal DirectoryRecord _AddDir(string strName)
		{
			DirectoryRecord dirReturn = null;
			bool bAdded = false;
			int nIndex = _lstFiles.IndexOfKey(strName);
			if (nIndex >= 0)
			{
				FileRecord _file = _lstFiles.Values[nIndex];
				if (_file.IsDirectory() == true)
				{
					dirReturn = _file as DirectoryRecord;
				} else {
					// A file occupying the wanted name is dropped silently so the directory can
					// take its key.
					_lstFiles.RemoveAt(nIndex);
					_nFileCount--;
				}
			}
			if (dirReturn == null)
			{
				dirReturn = new DirectoryRecord(_dirOwner, strName);
				_lstFiles.Add(dirReturn.Name, dirReturn);
				_nDirCount++;
				bAdded = true;
			} else {//need to make caching lazy... After user requests new state, reset the cache.
				// An existing directory is reused, keeping its children, and only flagged for
				// refresh.
				dirReturn._SetFlags(StateFlags.NeedsRefresh);
			}
			dirReturn._Parent = _dirOwner;
			dirReturn._ResetFlags(StateFlags.SyncMark);
			FireFileChangeEvent((bAdded ? FileChangeArgs.Action.Added : FileChangeArgs.Action.Changed), dirReturn);
			return dirReturn;
		}
		
		/// <summary>
		/// This function expect a name change to affect an object which exists in the collection.
		/// There is no need to add until rescanning (if necessary). This function will do so if not found.
		/// </summary>
		///<param name="fileRename">The file we are going to rename</param>
		///<param name="strTo">The name we are changing the file to, i.e. Rename the file _fFFF_file.txt to File.txt</param>
		internal void _Rename(FileRecord fileRename, string strTo)
		{
			if (fileRename.Name != strTo)
			{
				string strFrom = fileRename.Name;///need to store for post event
				if (_lstFiles.ContainsKey(strTo))
				{
					throw new ArgumentException("A record with this name already exists.", "strTo");
				}
				// The Changeing event gets the new name and the Changed event gets the old one, so
				// listeners see both names.
				FireFileChangeEvent(FileChangeArgs.Action.Changeing, strTo, fileRename);
				//access by key, shortens with direct manipulation
				_lstFiles.Remove(fileRename.Name);
				fileRename._Name = strTo;
				_lstFiles.Add(fileRename.Name, fileRename);
				FireFileChangeEvent(FileChangeArgs.Action.Changed, strFrom, fileRename);
			}
		}
		
		internal void _Remove(FileRecord fileRemove)
		{
			// A record not in the list gives IndexOfKey -1, and Values[-1] throws.
			_Remove(_lstFiles.IndexOfKey(fileRemove.Name));
		}

		// Takes the record out without clearing its children, as a move needs.
		internal void _Unlink(FileRecord fileRemove)
		{
			_Remove(_lstFiles.IndexOfKey(fileRemove.Name), false);
		}

		#endregion

		private DirectoryRoot Root
		{
			get
			{
				DirectoryRoot dirRoot = null;
				if (_dirOwner != null)
				{
					dirRoot = _dirOwner.Root;
				}
				return dirRoot;
			}
		}
		
		private void _Remove(int nIndex, bool bClearChildren = true)
		{
			FileRecord _exists = _lstFiles.Values[nIndex];
			FileRecordCollection _recurse = RecursionCast(_exists);
			// Deleting fires before children are cleared and the entry is unlinked, so listeners
			// still see the full record.
			FireFileChangeEvent(FileChangeArgs.Action.Deleting, _exists);
			if (_recurse != null)
			{//recursive delete, as needed (we are still in memory, right tho...) let helper classes know we are unregistering this directory's contents from the root.
				if (bClearChildren)
				{
					_recurse._Clear(true);
				}
				_nDirCount--;
			}
			else
			{
				_nFileCount--;
			}
			// Clearing the parent makes IsMine false for this record from now on.
			_exists._Parent = null; //no longer has a parent
			_lstFiles.RemoveAt(nIndex);
			FireFileChangeEvent(FileChangeArgs.Action.Deleted, _exists);
		}
		
		private void _Clear(bool bRecurse)
		{
			int nIndex = 0;
			while (nIndex < _lstFiles.Count)
			{
				// nIndex never advances because each _Remove shifts the rest down; the loop ends
				// when the list is empty.
				_Remove(nIndex);
			}
			_lstFiles.Clear();
		}
		
		/// <summary>Make sure that the file record is owned by this collection</summary>
		///<param name="fileTest">The File we are testing for ownership</param>
		private bool IsMine(FileRecord fileTest)
		{
			// Ownership is by reference to the owner, not by name, so records from other
			// collections are ignored by Rename, Delete, Move and Copy.
			return fileTest._Parent == _dirOwner;
		}
		
		/// <summary>Cast a FileRecord as a DirectoryRecord creating an opportunity for recursive operations.</summary>
		///<param name="fileTest">The FileRecord we are testing the type of so we can recurse if need be</param>
		private FileRecordCollection RecursionCast(FileRecord fileTest)
		{
			FileRecordCollection frcReturn = null;
			if (fileTest.IsDirectory() == true)
			{
				frcReturn = (fileTest as DirectoryRecord)._Children;
			}
			return frcReturn;
		}

		/// <summary>Cast a FileRecord as a DirectoryRecord creating an opportunity for recursive operations.</summary>
		///<param name="fileTest">The FileRecord we are testing the type of so we can recurse if need be</param>
		private DirectoryRecord DirectoryCast(FileRecord fileTest)
		{
			return fileTest as DirectoryRecord;
		}

		/// <summary>Determine if we run the operation to add this file with the device's filters (as best we can)</summary>
		///<param name="fileTest">The File we are testing to see if certain restrictions prevent adding the file</param>
		/// <summary>Notes: For size, at Root we are considered a file. </summary>
		private bool FilterFile(FileRecord fileTest)
		{
			DirectoryRoot dirRoot = Root;
			// Short-circuit: Filter is only read when storage exists.
			return dirRoot.HasStorage == false || dirRoot.Filter.TestFile(fileTest);
		}
		
		/// <summary>
		/// This starts the chain of events from the return point Directory Root
		/// </summary>
		private void FireFileChangeEvent(FileChangeArgs.Action actChange, FileRecord fileChanged)
		{
			DirectoryRoot dirRoot = Root;
			// Events are raised only for roots with storage; pure in-memory models stay silent.
			if (dirRoot.HasStorage == true)
			{
				dirRoot.OnFileChange(actChange, fileChanged);
			}
		}

		/// <summary>
		/// This starts the chain of events from the return point Directory Root
		/// </summary>
		private void FireFileChangeEvent(FileChangeArgs.Action actChange, string strName, FileRecord fileChanged)
		{
			DirectoryRoot dirRoot = Root;
			if (dirRoot.HasStorage == true)
			{
				dirRoot.OnFileChange(actChange, strName, fileChanged);
			}
		}
	}
}
