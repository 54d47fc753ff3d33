/*
 * Discovers concrete classes assignable to T and creates them by short or full type name. The
 * first CreateInstance call scans the executing assembly or every assembly loaded in the current
 * domain. The full names are kept case-insensitively sorted, with the types in a parallel list at
 * matching indexes. Adding a filter discards both lists, so the next lookup rescans with that
 * filter applied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelmeLio.Core.Loader
    {
    public class LoadedTypeCollection<T>
        {
        readonly Type _typBase;
        readonly LoadedTypeSource _srcSource;

        /// <summary>
        /// Null until the first scan; Add keeps it sorted and inserts into _lstTypes at the same
        /// index.
        /// </summary>
        List<string> _lstNames;
        List<Type> _lstTypes;

        /// <summary>
        /// A candidate is kept only if it is assignable to every type listed here.
        /// </summary>
        readonly List<Type> _lstSubTypeFilters = new List<Type>();

        public LoadedTypeCollection(LoadedTypeSource srcSource)
            {
            _typBase = typeof(T);
            _srcSource = srcSource;
            }

        public void AddSubTypeFilter(Type typSub)
            {
            // Drops the cached scan so the next CreateInstance rescans with the new filter
            // included.
            this.CloseTypes();

            if (!_lstSubTypeFilters.Contains(typSub))
                _lstSubTypeFilters.Add(typSub);
            }

        public T CreateInstance(string strName)
            {
            this.EnsureTypes();

            Type typResult = this.FindEndsWith(strName);

            // Activator.CreateInstance needs a public parameterless constructor; with no match the
            // result is default(T), null for reference types.
            if (typResult != null)
                return (T)Activator.CreateInstance(typResult);

            return default(T);
            }
        
        void EnsureTypes()
            {
            if (_lstNames == null)
                {
                _lstNames = new List<string>();
                _lstTypes = new List<Type>();

                // A source matching neither case leaves both lists empty, so every lookup returns
                // default(T).
                switch (_srcSource)
                    {
                    case LoadedTypeSource.CurrentAssembly:
                        this.ScanAssembly(Assembly.GetExecutingAssembly());
                        break;

                    case LoadedTypeSource.LoadedAssemblies:
                        foreach (var asmSource in AppDomain.CurrentDomain.GetAssemblies())
                            this.ScanAssembly(asmSource);
                        break;
                    }
                }
            }

        void CloseTypes()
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

        void ScanAssembly(Assembly asmSource)
            {
            bool bAccept = false;

            foreach (Type typCandidate in asmSource.GetTypes())
                {
                if (_typBase.IsAssignableFrom(typCandidate) && typCandidate.IsClass && !typCandidate.IsAbstract)
                    {
                    bAccept = true;
                    foreach (Type typFilter in _lstSubTypeFilters)
                        {
                        if (!typFilter.IsAssignableFrom(typCandidate))
                            {
                            bAccept = false;
                            break;
                            }
                        }

                    if (bAccept)
                        this.Add(typCandidate.FullName, typCandidate);
                    }
                }
            }

        void Add(string strName, Type typObject)
            {
            // When the name is absent, BinarySearch returns the complement of the insertion point,
            // so -3 becomes index 2. A full name already present, such as one from two assemblies,
            // gets the type scanned later.
            int iIndex = _lstNames.BinarySearch(strName, StringComparer.CurrentCultureIgnoreCase);

            if (iIndex < 0)
                {
                iIndex = ~iIndex;

                _lstNames.Insert(iIndex, strName);
                _lstTypes.Insert(iIndex, typObject);
                }
            else
                _lstTypes[iIndex] = typObject;
            }

        Type FindEndsWith(string strName)
            {
            int iIndex = _lstNames.FindIndex(
                (str) =>
                    {
                    // Matches only whole trailing name parts after a dot or a plus: "Foo" finds
                    // "A.B.Foo" and "A.Outer+Foo" but not "A.BarFoo". The comparison is
                    // case-sensitive, and with several matches the first in sorted order wins.
                    return str.EndsWith(strName) && (str.Length == strName.Length || str[str.Length - strName.Length - 1] == '.' || str[str.Length - strName.Length - 1] == '+');
                    });

            if (iIndex != -1)
                return _lstTypes[iIndex];

            return null;
            }
        }
    }
