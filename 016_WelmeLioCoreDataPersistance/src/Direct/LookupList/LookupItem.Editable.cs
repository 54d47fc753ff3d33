/*
 * Holds a code and name pair with IEditableObject transactions. Setters write only to uncommitted
 * copies and throw unless BeginEdit ran, while getters return committed values. A new value
 * therefore becomes visible only after EndEdit, and CancelEdit discards it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using WelmeLio.Core.Data.Persistance.Direct.Interfaces;
namespace WelmeLio.Core.Data.Persistance.Direct.LookupList
{
	[DebuggerDisplay("Code = {Code}, Name = {Name}")]
	public class LookupItem<T> : IEditableObject
	{
		private T _objCode;
		private string _strName;

		private T _objUncommittedCode = default(T);
		private string _strUncommittedName = null;
		private bool _bEditing = false;

		[DebuggerHidden]
		public T Code
		{
			get { return _objCode; }
			set
			{
				VerifyEdit();
				_objUncommittedCode = value;
			}
		}
		[DebuggerHidden]
		public string Name
		{
			get { return _strName; }
			set
			{
				VerifyEdit();
				_strUncommittedName = value;
			}
		}

		public LookupItem()
		{
		}
		public LookupItem(string strValue)
		{
			this.Parse(strValue);
		}
		public LookupItem(T tCode, string strName)
		{
			_objCode = tCode;
			_strName = strName;
		}

		/// <summary>
		/// Copies the committed values, so fields not set during the edit keep them on EndEdit; a
		/// second call while editing keeps the pending changes.
		/// </summary>
		public void BeginEdit()
		{
			if (!_bEditing)
			{
				_objUncommittedCode = _objCode;
				_strUncommittedName = _strName;

				_bEditing = true;
			}
		}
		public void EndEdit()
		{
			if (_bEditing)
			{
				_objCode = _objUncommittedCode;
				_strName = _strUncommittedName;

				_bEditing = false;
			}
		}
		public void CancelEdit()
		{
			// The committed values stay as they were.
			if (_bEditing)
			{
				_objUncommittedCode = default(T);
				_strUncommittedName = null;
				_bEditing = false;
			}
		}

		private void VerifyEdit()
		{
			if (!_bEditing)
				throw new System.Exception("Must BeginEdit to create a transaction.");
		}
	}
}
