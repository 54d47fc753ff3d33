/*
 * Holds FileEditor entries keyed and sorted by executable path, so integer indexes follow key
 * order and shift as entries are added or removed. The public add and remove methods set or clear
 * each editor's Parent, which lets FileEditor.Delete remove itself. The copy constructor clones
 * each editor into the new collection.
 */
namespace WelmeLio.Core.IO.Editor {
	using System.Collections;
	using System.Collections.Generic;

	#region FileEditorCollection...
	public class FileEditorCollection : IEnumerable<FileEditor> {
		#region Variables...
		int _intChangeCount;
		readonly SortedList<string, FileEditor> _lstFileEditors = new SortedList<string, FileEditor>();
		#endregion //Variables...
		#region Construction...
		public FileEditorCollection() {
		}

		internal FileEditorCollection(FileEditorCollection ccCopy) {
			foreach (object o in ccCopy) {
				FileEditor fw = new FileEditor((FileEditor)o);
				fw.Parent = this;
				_lstFileEditors.Add(fw.ExePath, fw);
			}
		}
		#endregion //Construction...
		#region Properties...
		public int Count {
			get {
				return _lstFileEditors.Count;
			}
		}

		public FileEditor this[int index] {
			get {
				return _lstFileEditors.Values[index];
			}
		}

		/// <summary>
		/// Returns null for an unknown path instead of throwing.
		/// </summary>
		public FileEditor this[string strExePath] {
			get {
				FileEditor fw;
				if (_lstFileEditors.TryGetValue(strExePath, out fw))
					return fw;
				return null;
			}
		}

		public int ChangeCount {
			get {
				return _intChangeCount;
			}
			set {
				_intChangeCount = value;
			}
		}
		#endregion //Properties...
		#region Methods...
		/// <summary>
		/// Replaces any entry with the same path and leaves Parent as it is, unlike the public Add.
		/// </summary>
		internal void Add(FileEditor fileEditor) {
			_lstFileEditors[fileEditor.ExePath] = fileEditor;
		}

		/// <summary>
		/// Returns the existing editor when the path is already present, so repeated registrations
		/// of one executable merge into a single entry.
		/// </summary>
		public FileEditor Add(string strExePath) {
			FileEditor fw;
			if (!_lstFileEditors.TryGetValue(strExePath, out fw)) {
				fw = new FileEditor(strExePath);
				fw.Parent = this;
				_lstFileEditors.Add(strExePath, fw);
			}
			return fw;
		}

		public void Remove(FileEditor fileEditor) {
			Remove(fileEditor.ExePath);
		}

		/// <summary>
		/// An unknown path is ignored; a found editor is detached after its removal.
		/// </summary>
		public void Remove(string strExePath) {
			int index = _lstFileEditors.IndexOfKey(strExePath);
			if (index != -1) {
				FileEditor fw = _lstFileEditors.Values[index];
				_lstFileEditors.RemoveAt(index);
				fw.Parent = null;
			}
		}

		/// <summary>
		/// Throws for an index outside 0 to Count - 1, before anything is removed.
		/// </summary>
		public void RemoveAt(int index) {
			FileEditor fw = _lstFileEditors.Values[index];
			_lstFileEditors.RemoveAt(index);
			fw.Parent = null;
		}

		public void Clear() {
			if (_lstFileEditors.Count > 0) {
				foreach (FileEditor fw in _lstFileEditors.Values) {
					fw.Parent = null;
				}
				_lstFileEditors.Clear();
			}
		}

		public int IndexOf(FileEditor value) {
			return _lstFileEditors.IndexOfKey(value.ExePath);
		}

		public int IndexOf(string strExePath) {
			return _lstFileEditors.IndexOfKey(strExePath);
		}

		/// <summary>
		/// Matches by path, so a different instance with the same executable counts as contained.
		/// </summary>
		public bool Contains(FileEditor value) {
			return _lstFileEditors.ContainsKey(value.ExePath);
		}

		public bool Contains(string strExePath) {
			return IndexOf(strExePath) != -1;
		}
		#endregion //Methods...
		#region Interface implementations...
		/// <summary>
		/// Both enumerators walk the editors in sorted path order.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return _lstFileEditors.Values.GetEnumerator();
		}

		IEnumerator<FileEditor> IEnumerable<FileEditor>.GetEnumerator() {
			return _lstFileEditors.Values.GetEnumerator();
		}
		#endregion //Interface implementations...
	}
	#endregion //FileEditorCollection...
}
