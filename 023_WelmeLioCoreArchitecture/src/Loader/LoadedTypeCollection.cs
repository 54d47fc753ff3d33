using System;
using System.Collections.Generic;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Extras;

namespace WelmeLio.Core.Architecture.Loader
{
	/// <summary>
	/// Maintains a list of discovered types which can be instantiated by name.
	/// </summary>
	public class LoadedTypeCollection<T>
	{
		private readonly Type _typBase;
		private readonly LoadedTypeSource _srcSource;
		private readonly List<Type> _lstSubTypeFilters = new List<Type>();
		private List<string> _lstNames;
		private List<Type> _lstTypes;
		
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public LoadedTypeCollection(LoadedTypeSource srcSource)
		{
			_typBase = typeof(T);
			_srcSource = srcSource;
		}
		
		/// <summary>
		/// Adds a type that discovered types must also derive from, and forces the types to be reloaded.
		/// </summary>
        public void AddSubTypeFilter(Type typSub)
		{
			// Clearing the cached lists makes the next CreateInstance rescan with the new filter
			// set.
			CloseTypes();

			if (!_lstSubTypeFilters.Contains(typSub))
				_lstSubTypeFilters.Add(typSub);
		}

		/// <summary>
		/// Create an instance of the type specified.
		/// </summary>
		public T CreateInstance(string strName)
		{
			EnsureTypes();

			Type typFound = FindEndsWith(strName);
			if (typFound != null)
				return (T)Activator.CreateInstance(typFound);

			return default(T);
		}
		
		/// <summary>
		/// Create the list of types if needed.
		/// </summary>
		private void EnsureTypes()
		{
			if (_lstNames == null)
			{
				_lstNames = new List<string>();
				_lstTypes = new List<Type>();

				// Any other source value leaves both lists empty, so CreateInstance then always
				// returns default.
				switch (_srcSource)
				{
					case LoadedTypeSource.CurrentAssembly:
						ScanAssembly(System.Reflection.Assembly.GetExecutingAssembly());
						break;
                    case LoadedTypeSource.LoadedAssemblies:
						foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
							ScanAssembly(asm);
						break;
				}
			}
		}
		
		/// <summary>
		/// Close all loaded types.
		/// </summary>
		private void CloseTypes()
		{
			if (_lstNames != null)
			{
				_lstNames.Clear();
				_lstNames = null;
			}
			
			if (_lstTypes != null)
			{
				_lstTypes.Clear();
				_lstTypes = null;
			}
		}
		
		/// <summary>
		/// Find all types in a specified assembly.
		/// </summary>
		private void ScanAssembly(System.Reflection.Assembly asmSource)
		{
			bool bSubCheck = false;

            // GetTypes throws ReflectionTypeLoadException if any type fails to load, and that
            // exception is not caught here.
            foreach (Type typ in asmSource.GetTypes())
			{
				// If there is no interface inheritance, we don't care about it.
				if (_typBase.IsAssignableFrom(typ))
				{
					// Check it's a class and not abstract
					if (typ.IsClass && !typ.IsAbstract)
					{
						// Check to see if the type matches any of the filters
						bSubCheck = true;
						// A type is kept only if it is assignable to every filter; with no
						// filters, every concrete class that matches T is kept.
						foreach (Type typSub in _lstSubTypeFilters)
						{
							if (!typSub.IsAssignableFrom(typ))
							{
								bSubCheck = false;
								break;
							}
						}

						if (bSubCheck)
							Add(typ.FullName, typ);
					}
				}
			}
		}
		
		/// <summary>
		/// Add a type to the current collection.
		/// </summary>
		private void Add(string strName, Type typObject)
		{
			// The names list stays sorted with a culture-aware, case-insensitive comparison, so
			// BinarySearch is only valid with this same comparer. The types list is kept at the
			// same indexes.
			int intIndex = _lstNames.BinarySearch(strName, StringComparer.CurrentCultureIgnoreCase);

			if (intIndex < 0)
			{
                _lstNames.Insert(~intIndex, strName);
                _lstTypes.Insert(~intIndex, typObject);
			}
			else
			{
                // If a name is already present, ignoring case, the later type replaces the earlier
                // one.
                _lstTypes[intIndex] = typObject;
			}
		}

		/// <summary>
		/// Find the first type ending with a specified string.
		/// </summary>
		private Type FindEndsWith(string strName)
		{
			// This is a linear, case-sensitive suffix match on whole name parts, and the first hit
			// in sorted order wins. For example, "Sink" matches "B.Sink" but not "A.FileSink".
			int intIndex = _lstNames.FindIndex(str => str.EndsWith(strName) && (str.Length == strName.Length || str[str.Length - strName.Length - 1] == '.' || str[str.Length - strName.Length - 1] == '+'));
			if (intIndex != -1)
				return _lstTypes[intIndex];

			return null;
		}
	}
}
