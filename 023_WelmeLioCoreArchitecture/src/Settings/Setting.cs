using System;

namespace WelmeLio.Core.Architecture.Settings
{
	/// <summary>
	/// Tree node whose _objValue holds either a plain value or a SettingCollection of children,
	/// never both. Every change is counted on the root SettingStore.
	/// </summary>
	public class Setting
	{
		private readonly	SettingCollection	_scOwner;
		private				object				_objValue;
		private				DateTime			_dtLastChange;

		private static readonly char[]	s_acSplit = new char[] { '\\', '/' };

		internal Setting(SettingCollection scOwner)
							: this(scOwner, null)
		{ }

		internal Setting(SettingCollection scOwner, object objValue)
		{
			_scOwner = scOwner;
			_objValue = objValue;
			_dtLastChange = DateTime.Now;

			// Creating a node counts as a change, so merely adding a path makes the store dirty.
			GetRoot().ValueChanged();
		}

		public object Value
				{
					get => _objValue;
					set => SetValue(value, null);
				}

		public DateTime	LastChange
						{
							get	=> _dtLastChange;
							internal set	=> _dtLastChange =value ;
						}

		public Setting	Parent
						{	get
							{
								return _scOwner == null
											? null
											: _scOwner.Owner;
							}
						}

		//	Default accessor to get/set the values of peer and child settings
		//	using a relative path. Note a colleciton cannot also be a value
		//	therefore unless the setting exists (potentially as an empty typeless setting)
		//	the two cases in effectively the same, if the path exists in the child the
		//	setting (object) is update otherwise the child + setting is added.
		public object this[string strPath]
						{
							// Reading also creates the path through AddPath, so reading an absent
							// path adds empty nodes and counts changes.
							get => AddPath(strPath).Value;
							set => AddPath(strPath).SetValue(value, null);
						}

		public SettingCollection			Owner
										=> _scOwner;

		/// <summary>
		/// Turns an empty setting into a branch on first access. On a setting that holds a value
		/// the cast throws InvalidCastException.
		/// </summary>
		public SettingCollection			Children
										{
											get
											{
												if (_objValue == null)
													_objValue = new SettingCollection(this);

												return (SettingCollection)_objValue;
											}
										}

		public object GetValue(object objDefault)
		{
			SetValueIfAbsent(objDefault);

			return Value;
		}

		/// <summary>
		/// objDefault is stored only when no value is present. A stored value of another type is
		/// kept, but objDefault is returned.
		/// </summary>
		public T GetValue<T>(T objDefault)
		{
			SetValueIfAbsent(objDefault);

			try
			{
				object	objValue = Value;

				if (objValue is T)
					return (T)objValue;
			}
			catch (Exception) { }

			return objDefault;
		}

		public object GetValue(string strPath, object objDefault)
		{
			Setting	setValue = AddPath(strPath);

			setValue.SetValueIfAbsent(objDefault);

			return setValue.Value;
		}

		/// <summary>
		/// Stores nothing. Returns default(T) when the value is absent or of another type.
		/// </summary>
		public T GetValue<T>(string strPath)
		{
			Setting	setValue = AddPath(strPath);

			if (setValue.HasValue())
			{
				try
				{
					object	objValue = setValue.Value;

					if (objValue is T)
						return (T)objValue;
				}
				catch (Exception) { }
			}

			return default(T);
		}

		/// <summary>
		/// Unlike the overload without a default, an absent or mistyped value is overwritten with
		/// objDefault. That throws ArgumentException if the path is a branch with children.
		/// </summary>
		public T GetValue<T>(string strPath, T objDefault)
		{
			Setting	setValue = AddPath(strPath);

			if (setValue.HasValue())
			{
				try
				{
					object	objValue = setValue.Value;

					if (objValue is T)
						return (T)objValue;
				}
				catch (Exception) { }
			}

			setValue.SetValue(objDefault, null);

			return objDefault;
		}

		/// <summary>
		/// A value that fails predValidate is also replaced by objDefault.
		/// </summary>
		public T GetValue<T>(string strPath, T objDefault, Predicate<T> predValidate)
		{
			Setting	setValue = AddPath(strPath);

			if (setValue.HasValue())
			{
				try
				{
					object	objValue = setValue.Value;

					if (objValue is T)
					{
						T	objTyped = (T)objValue;

						if (predValidate(objTyped) == true)
							return objTyped;
					}
				}
				catch (Exception) { }
			}

			setValue.SetValue(objDefault, null);

			return objDefault;
		}

		public Setting SetValue(string strPath, object objValue)
		{
			Setting	setValue = AddPath(strPath);

			setValue.SetValue(objValue, null);

			return setValue;
		}

		public Setting SetValue(string strPath, object objValue, Action actionChange)
		{
			Setting	setValue = AddPath(strPath);

			setValue.SetValue(objValue, actionChange);

			return setValue;
		}

		public void SetValueIfAbsent(object objValue)
		{
			if (HasValue() == false)
				SetValue(objValue, null);
		}

		public bool IsEmpty()
		{
			return HasValue() == false && HasChildren() == false;
		}

		/// <summary>
		/// An empty string counts as no value, so SetValueIfAbsent overwrites it.
		/// </summary>
		public bool HasValue()
		{
			if (_objValue == null)
				return	false;

			if (_objValue is SettingCollection == true)
				return	false;

			if (_objValue is string == true && string.IsNullOrEmpty((string)_objValue) == true)
				return	false;

			return	true;
		}

		public bool IsBranch()
		{
			return	_objValue is SettingCollection;
		}

		public bool HasChildren()
		{
			return	_objValue is SettingCollection == true && ((SettingCollection)_objValue).Count > 0;
		}

		//-------------------------------------------------
		//	Some type comparison methods for consolidating
		//	settings collections
		//-------------------------------------------------
		public bool IsSameTypeAndPossibleBranch(Setting setComp)
		{
			// True when this is a branch and setComp is a branch or still null, i.e. setComp can
			// receive children.
			return _objValue is SettingCollection == true && ( setComp._objValue == null || setComp._objValue is SettingCollection == true );
		}

		public bool IsSameTypeAndBranch(Setting setComp)
		{
			return _objValue is SettingCollection == true && setComp._objValue is SettingCollection == true;
		}

		public bool IsSameTypeAndValue(Setting setComp)
		{
			return _objValue is SettingCollection == false && setComp._objValue is SettingCollection == false;
		}

		//-------------------------------------------------
		// Pathing Gumf
		//-------------------------------------------------
		public Setting GotoPath(string strPath)
		{
			Setting		setValue = this;
			// Both separators split the path, e.g. "A/B\\C" gives A, B, C. Going through Children
			// turns empty intermediate nodes into branches even on a lookup.
			string[]	acPath = strPath.Split(s_acSplit);

			foreach (string str in acPath)
			{
				setValue = setValue.Children.Find(str);

				if (setValue == null)
					break;
			}

			return setValue;
		}

		public Setting AddPath(string strPath)
		{
			Setting		setValue = this;
			string[]	acPath = strPath.Split(s_acSplit);

			foreach (string str in acPath)
				setValue = setValue.Children.Add(str);

			return setValue;
		}

		//	Used when building an initial collection and nodes are received not
		//	in a tree order, state is received at the node it possible some of the
		//	paths exist but no real information is available.
		internal void Load(object objValue, DateTime dtStamp)
		{
			// Bypasses the branch check and change counting, for use while loading.
			_objValue = objValue;
			_dtLastChange = dtStamp;
		}

		//	Specially used when consolidating groups of setting we know the types
		//	to be the same but at least one is a branch and one is a value, in short
		//	we know the source is correct but the update has yet to come.
		internal void Load(Setting setValue)
		{
			_objValue = setValue._objValue;
			_dtLastChange = setValue._dtLastChange;
		}

		internal void ChildrenChanged()
								=> GetRoot().ValueChanged();

		internal SettingCollection GetChildren()
								=> _objValue as SettingCollection;

		private void SetValue(object value, Action actionChange)
		{
			// Only a branch with children is rejected; an empty branch can be replaced by a value.
			if (HasChildren() == true)
				//	User is attempting to replacing a branch of setting with a simple
				//	value, to my knowledge this is not support.
				throw new ArgumentException("A setting branch cannot have a Value.");

			// An equal value leaves the timestamp, the change count and actionChange untouched.
			if (object.Equals(_objValue, value) == false)
			{
				_objValue = value;
				_dtLastChange = DateTime.Now;

				GetRoot().ValueChanged();

				actionChange?.Invoke();
			}
		}

		/// <summary>
		/// Walks Parent links to the top; the result is null when the top node is not a
		/// SettingStore.
		/// </summary>
		private SettingStore GetRoot()
		{
			Setting	setWork = this;

			for (;setWork.Parent != null; setWork = setWork.Parent) ;

			return setWork as SettingStore;
		}
	}
}
