/*
 * Turns type names into Type objects and caches each successful lookup, keyed by the name exactly
 * as given. A name is tried first under the System namespace, then in the entry assembly and the
 * assemblies it references. That assembly list is built once and kept until Clear. Names that
 * don't resolve return null and are not cached, so each later request looks them up again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelmeLio.Core.Architecture.Settings.Helper
{
   public class TypeCache
   {
      private readonly Dictionary<string, Type> _dictTypeCache = new Dictionary<string, Type>();
      private List<Assembly> _listAssemblyScan;

      public TypeCache()
      {
      }

      public int Count
      {
         get
         { return _dictTypeCache.Count; }
      }

      public Type this[string strTypeName]
      {
         get { return GetTypeFromName(strTypeName); }
      }

      public Type GetTypeFromName(string strTypeName)
      {
         Type tpeWork = null;

         if (!string.IsNullOrEmpty(strTypeName))
         {
            _dictTypeCache.TryGetValue(strTypeName, out tpeWork);

            if (tpeWork == null)
            {
               // For example, "Int32" resolves here as System.Int32, while "System.String" becomes
               // "System.System.String", misses, and falls through to the assembly scan.
               tpeWork = Type.GetType("System." + strTypeName);

               if (tpeWork == null)
               {
                  tpeWork = ResolveType(strTypeName);
               }

               if (tpeWork != null)
               {
                  // Add cannot meet a duplicate key, since only non-null types are stored and
                  // TryGetValue just missed.
                  _dictTypeCache.Add(strTypeName, tpeWork);
               }
            }
         }

         return tpeWork;
      }

      public void Clear()
      {
         _dictTypeCache.Clear();

         if (_listAssemblyScan != null)
         {
            _listAssemblyScan.Clear();
            _listAssemblyScan = null;
         }
      }

      private Type ResolveType(string strName)
      {
         Type tpeWork = null;

         CheckScanList();

         // The first match in list order wins: the entry assembly first, then its references in
         // the order they were returned.
         foreach (Assembly asmScan in _listAssemblyScan)
         {
            tpeWork = asmScan.GetType(strName);

            if (tpeWork != null)
            {
               break;
            }
         }

         return tpeWork;
      }

      private void CheckScanList()
      {
         if (_listAssemblyScan == null)
         {
            Assembly asmBase = System.Reflection.Assembly.GetEntryAssembly();

            _listAssemblyScan = new List<Assembly>();

            _listAssemblyScan.Add(asmBase);

            foreach (AssemblyName anmReference in asmBase.GetReferencedAssemblies())
            {
               // Only direct references are loaded; the assemblies they in turn reference are not
               // scanned.
               _listAssemblyScan.Add(System.Reflection.Assembly.Load(anmReference));
            }
         }
      }
   }
}
