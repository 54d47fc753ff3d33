using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Settings
{
	/// <summary>
	/// Children of one Setting, keyed by name. New names are validated only when added through
	/// Add(string).
	/// </summary>
	public class SettingCollection : IEnumerable<KeyValuePair<string,Setting>>
	{
		private readonly	Setting									_setOwner;
		private readonly	Dictionary<string, Setting>	_dictValues = new Dictionary<string, Setting>();

		internal SettingCollection(Setting setOwner)
										=> _setOwner = setOwner;

		public int	Count
					=> _dictValues.Count;

		/// <summary>
		/// Creates the path relative to the owner if it is absent, so this indexer never returns
		/// null.
		/// </summary>
		public Setting		this[string strPath]
							=> _setOwner.AddPath(strPath);

		public IEnumerator<KeyValuePair<string, Setting>> GetEnumerator()
										=> _dictValues.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
										=> _dictValues.GetEnumerator();

		public Setting Add(string strName)
		{
			// An existing name is returned as is, so Add doubles as a lookup. A new child counts a
			// change through the Setting constructor.
			if (_dictValues.TryGetValue(strName, out Setting setValue) == false)
			{
				//	Deal with new names only here.
				SettingStore.CheckEntryName(strName, true);

				setValue = new Setting(this);
				_dictValues[strName] = setValue;
			}

			return setValue;
		}

		/// <summary>
		/// Merges scAdd into this collection. With bOverwrite, a local value takes the source
		/// value, or becomes a fresh empty setting when the source is a branch. Local branches are
		/// never replaced, and without bOverwrite existing entries keep their values.
		/// </summary>
		public void Add(SettingCollection	scAdd
						, bool				bOverwrite)
		{
			foreach (KeyValuePair<string, Setting> kvpSource in scAdd._dictValues)
			{
				//	One of 3 cases thus far:-
				//
				//	a>	source has a setting that mine does not - simply add the same name
				//		and if it has children iterate the 3 steps again in context of the
				//		source's child branch
				//
				//	b>	source and local have the same name, check the type and copy if
				//		newer - if the source is a branch iterate the 4 steps again.
				//
				//	c>	Differing Types, source as branch but this does not! promote this, as
				//		this will always lose as we dont have a timestamp for the overall branch
				//		-	same type but one is a value and one a branch do a full
				//		copy of source setting and then apply step 4.

				if (_dictValues.TryGetValue(kvpSource.Key, out Setting setThis) == true)
				{
					// Branch or value issue?
					// Note part-3 a branch always replaces a value or vise-versa (with overwrite) 
					if (bOverwrite == true && setThis.IsBranch() == false)
					{
						// Load shares the source value object and its timestamp without counting a
						// change.
						if (kvpSource.Value.IsBranch() == false)
							setThis.Load(kvpSource.Value);
						else
						{
							// The fresh setting is null, so the recursion below can fill it as a
							// branch.
							setThis = new Setting(this);
							_dictValues[kvpSource.Key] = setThis;
						}
					}
				}
				else
				{
					setThis = new Setting(this);
					_dictValues[kvpSource.Key] = setThis;

					if (kvpSource.Value.IsBranch() == false)
						//	Branch or value issue?
						//	if source is a value, load that setting in (as its not already)!
						setThis.Load(kvpSource.Value);
				}

				//	Final step 4 include branch content if we can?
				if (kvpSource.Value.IsSameTypeAndPossibleBranch(setThis) == true)
					setThis.Children.Add(kvpSource.Value.Children, bOverwrite);
			}
		}

		// Used combing a newly loaded store paired with a local version only if
		// the types ==
		public void Update(SettingCollection scAdd)
		{
			//	One of 3 cases thus far:-
			//
			//	a>	source has a setting that mine does not - simply add the same name
			//		and if it has children iterate the 3 steps again in context of the
			//		source's child branch
			//
			//	b>	source and local have the same name, check the type and copy if
			//		newer - if the source is a branch iterate the 4 steps again.
			//
			//	c>	Differing Types, this wins no matter what! - effectively rubbish you
			foreach (KeyValuePair<string,Setting> kvpSource in scAdd._dictValues)
			{
				//	One of 3 cases thus far:-
				//
				//	a>	source has a setting that mine does not - simply add the same name
				//		and if it has children iterate the 3 steps again in context of the
				//		source's child branch
				//
				//	b>	source and local have the same name, check the type and copy if
				//		newer - if the source is a branch iterate the 4 steps again.
				//
				//	c>	Differing Types and source is branch, but this is not! - simply replace

				if (_dictValues.TryGetValue(kvpSource.Key, out Setting setThis) == true)
				{
					// Types match, what about date?
					if (kvpSource.Value.IsSameTypeAndValue(setThis) == true && setThis.LastChange < kvpSource.Value.LastChange)
						setThis.Load(kvpSource.Value);
				}
				else
				{
					// Type / value issues?
					setThis = new Setting(this);
					// The new setting counts one change through its constructor even though Load
					// below does not.
					_dictValues[kvpSource.Key] = setThis;

					// A source branch leaves the new setting null so the step below fills its
					// children.
					if (kvpSource.Value.IsBranch() == false)
						//	if source is a value, then this needs it
						setThis.Load(kvpSource.Value);
				}

				//	Final step 4 include branch content if we can?
				if (kvpSource.Value.IsSameTypeAndPossibleBranch(setThis) == true)
					setThis.Children.Update(kvpSource.Value.Children);
			}
		}

		/// <summary>
		/// Remove and Clear report a change only when something was actually removed.
		/// </summary>
		public bool Remove(string strName)
		{
			if (_dictValues.Remove(strName) == true)
			{
				_setOwner.ChildrenChanged();

				return true;
			}
			else
				return false;
		}

		public void Clear()
		{
			if (_dictValues.Count > 0)
			{
				_dictValues.Clear();

				_setOwner.ChildrenChanged();
			}
		}

		public bool Contains(string strName)
								=> _dictValues.ContainsKey(strName);

		/// <summary>
		/// Unlike Add and the indexer, this never creates an entry.
		/// </summary>
		public Setting Find(string strName)
		{
			if (_dictValues.TryGetValue(strName, out Setting setValue) == true)
				return setValue;

			return null;
		}

		internal Setting Owner
							=> _setOwner;
	}
}
