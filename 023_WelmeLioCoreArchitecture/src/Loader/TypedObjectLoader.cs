using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.Core.Architecture.Loader
{
	/// <summary>
	/// Instantiates objects from loaded assemblies which implement the supplied interface.
	/// </summary>
	public class TypedObjectLoader<T>: IEnumerable<T>
	{
		private readonly List<T> _lstObjects = new List<T>();

		/// <summary>
		/// Gets the number of objects currently loaded.
		/// </summary>
		public int Count
		{
			get { return _lstObjects.Count; }
		}
		
		/// <summary>
		/// Get the object at the specified index.
		/// </summary>
		public T this[int intIndex]
		{
			get { return _lstObjects[intIndex]; }
		}

		/// <summary>
		/// Returns an IEnumerator for the Iterator.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return _lstObjects.GetEnumerator();
		}

		/// <summary>
		/// Returns an IEnumerator for the Iterator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _lstObjects.GetEnumerator();
		}
		
		/// <summary>
		/// Loads all objects from referenced assemblies whose name contains the supplied filter.
		/// </summary>
		public void AddFromLoadedAssemblies(string strFilter)
		{
			AddFromLoadedAssemblies(strFilter, delegate(T item)
			{
				return true;
			});
		}

		/// <summary>
		/// Loads instances from the assembly specified by type.
		/// </summary>
		public void AddFromContainingAssembly(Type typeContained)
		{
			AddFromAssembly(typeContained.Assembly, delegate (T item)
			{
				return true;
			});
		}

		/// <summary>
		/// Loads objects from the assembly specified.
		/// </summary>
		public void AddFromContainingAssembly(Type typeContained, Predicate<T> predCondition)
		{
			AddFromAssembly(typeContained.Assembly, predCondition);
		}

		/// <summary>
		/// Loads objects from referenced assemblies whose name contains the supplied filter that match the supplied condition.
		/// </summary>
		public void AddFromLoadedAssemblies(string strFilter, Predicate<T> predCondition)
		{
			// The filter is a substring test on the full display name, which also includes
			// version, culture and key. GetEntryAssembly can be null in hosts that have no managed
			// entry point.
			foreach (AssemblyName assemblyName in Assembly.GetEntryAssembly().GetReferencedAssemblies())
			{
				if (assemblyName.FullName.Contains(strFilter))
					AddFromAssembly(Assembly.Load(assemblyName), predCondition);
			}
		}
		
		/// <summary>
		/// Loads objects from the assemblies in the specified directory.
		/// </summary>
		public void AddFromDirectory(string strDirectory, string strFileMask)
		{
			AddFromDirectory(strDirectory, strFileMask, delegate(T item)
			{
				return true;
			});
		}

		/// <summary>
		/// Loads objects from the assemblies in the specified directory that match the supplied condition.
		/// </summary>
		public void AddFromDirectory(string strDirectory, string strFileMask, Predicate<T> predCondition)
		{
			string[] aFiles = Directory.GetFiles(strDirectory, strFileMask);

			foreach (string strFileName in aFiles)
			{
				AddFromFile(strFileName, predCondition);
			}
		}

		/// <summary>
		/// Loads objects from the assembly specified by file name.
		/// </summary>
		public void AddFromFile(string strFileName)
		{
			AddFromFile(strFileName, delegate(T item)
			{
				return true;
			});
		}

		/// <summary>
		/// Loads objects from the assembly specified by file name that match supplied the supplied condition.
		/// </summary>
		public void AddFromFile(string strFileName, Predicate<T> predCondition)
		{
			try
			{
				//Adds AssemblyResolve to app domain to locate dependant assemblies.
				AppDomain currentDomain = AppDomain.CurrentDomain;
				// The handler stays attached while the types are scanned, because their
				// dependencies are resolved at that time.
				currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;

				// Loads instances from the assembly specified by file name
				Assembly asmLoaded = Assembly.LoadFrom(strFileName);
				AddFromAssembly(asmLoaded, predCondition);

				//Removes AssemblyResolve when no longer needed.
				currentDomain.AssemblyResolve -= currentDomain_AssemblyResolve;
			}
			catch (Exception exc)
			{
				// A ReflectionTypeLoadException carries the per-type causes in LoaderExceptions,
				// and each one is logged after the summary line.
				ReflectionTypeLoadException rtleTest = exc as ReflectionTypeLoadException;
				AppLog.Output.WriteError("Unable to load '" + strFileName + "'.", exc);

				if (rtleTest != null)
				{
					foreach (Exception exceptionLoadErrors in rtleTest.LoaderExceptions)
					{
						AppLog.Output.WriteError(exceptionLoadErrors.Message);
					}
				}
			}
		}

		/// <summary>
		/// Loads objects from the assembly specified.
		/// </summary>
		public void AddFromAssembly(Assembly asmSource)
		{
			AddFromAssembly(asmSource, delegate(T item)
			{
				return true;
			});
		}

		/// <summary>
		/// Loads objects from the assembly specified that match the supplied condition.
		/// </summary>
		public void AddFromAssembly(Assembly asmSource, Predicate<T> predCondition)
		{
			Type[] typEmpty = Type.EmptyTypes;
			T tCurrent;

			// Abstract classes and interfaces assignable to T are not filtered out here. Their
			// parameterless constructor cannot be invoked, and Invoke then throws.
			foreach (Type typFound in asmSource.GetTypes().Where(item => typeof(T).IsAssignableFrom(item)))
            {
                ConstructorInfo consRequired = typFound.GetConstructor(typEmpty);
                if (consRequired != null)
                {
                    // Each matching type is instantiated once per call, so loading the same
                    // assembly twice adds duplicate instances.
                    tCurrent = (T)consRequired.Invoke(new object[0]);

                    if (predCondition(tCurrent))
                        _lstObjects.Add(tCurrent);
                    else
                    {
                        // A rejected instance is disposed at once, because this collection keeps
                        // no reference to it.
                        if (tCurrent is IDisposable dsTest)
                            dsTest.Dispose();
                    }
                }
            }
        }

		/// <summary>
		/// Removes an object from the loaded collection.
		/// </summary>
		public void Remove(T tRemove)
		{
			_lstObjects.Remove(tRemove);
		}
		
		/// <summary>
		/// Removes all objects matching the condition from the loaded collection.
		/// </summary>
		public void Remove(Predicate<T> predCondition)
		{
			_lstObjects.RemoveAll(predCondition);
		}
		
		/// <summary>
		/// Sorts the loaded list using the specified comparer.
		/// </summary>
		public void Sort(IComparer<T> comparer)
		{
			_lstObjects.Sort(comparer);
		}

		/// <summary>
		/// AssemblyResolve EventHandler which resolves dependant assemblies from those already loaded in the application domain.
		/// </summary>
		private Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Only the simple name before the first comma is compared. The match is an exact
			// name comparison, so an assembly of any version with that simple name is returned.
			int intComma = args.Name.IndexOf(",");
			string strName = intComma < 0 ? args.Name : args.Name.Substring(0, intComma);

			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (string.Equals(asm.GetName().Name, strName, StringComparison.OrdinalIgnoreCase))
					return asm;
			}

			return null;
		}
	}
}
