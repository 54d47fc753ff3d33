/*
 * Maps a type name read from serialised text to a Type. It tries, in order, the accessor cache,
 * Type.GetType, a match against the expected type, a name index built from the loaded assemblies,
 * and finally an optional ITypeResolver. The index is shared static state, and every Find adds any
 * assembly of the current AppDomain not yet scanned, under one lock, so assemblies loaded later
 * still become searchable. Results are narrowed to types assignable to the expected type unless
 * that type is null or object, and the resolver's answer is checked the same way.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Shared.Interface;
using WelmeLio.Core.Text.SerialObject.Shared.Model;

namespace WelmeLio.Core.Text.SerialObject.Shared.Helper
{
    public static class TypeLookup
    {
        private static readonly object _syncLock = new object();
        /// <summary>
        /// FullNames of assemblies already scanned, so each one is indexed at most once, even when
        /// reading its types failed.
        /// </summary>
        private static readonly HashSet<string> _assemblies = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Keys are short names, full names or XML tags, and each value lists the distinct types
        /// indexed under that key; the dictionary is created on the first Find and only touched
        /// under _syncLock.
        /// </summary>
        private static Dictionary<string, List<Type>> _index = null;

        public static Type Resolve(ObjectAccessorCache cache, string name, Type expected, ITypeResolver resolver)
        {
            // A null or empty name cannot be looked up, so only the resolver is asked, with
            // ambiguous false and an empty candidate list.
            if (string.IsNullOrEmpty(name))
                return Ask(resolver, name, expected, false, null);

            Type found = Direct(cache, name);
            if (found != null) return found;

            // The expected type wins when its own name, full name or XML tag equals the text, so
            // same-named types elsewhere are never considered.
            if (expected != null && TypeNames.Matches(expected, name))
                return expected;

            Type[] candidates = Find(name, expected);
            // Exactly one match is returned. Two indexed classes both named Item in different
            // namespaces give two candidates, and the resolver is asked with ambiguous true; no
            // match gives ambiguous false and an empty list.
            if (candidates.Length == 1) return candidates[0];

            return Ask(resolver, name, expected, candidates.Length > 1, candidates);
        }

        private static Type Direct(ObjectAccessorCache cache, string name)
        {
            Type type = null;
            if (cache != null)
                type = cache.LookupTypeName(name);
            if (type == null)
                type = Type.GetType(name, false);
            return type;
        }

        private static Type[] Find(string name, Type expected)
        {
            lock (_syncLock)
            {
                Absorb();

                List<Type> bucket;
                // An unknown key yields an empty array, never null.
                if (!_index.TryGetValue(name, out bucket)) return new Type[0];

                List<Type> kept = new List<Type>();
                foreach (Type type in bucket)
                {
                    if (type == null) continue;
                    if (expected != null && expected != typeof(object))
                    {
                        if (!expected.IsAssignableFrom(type)) continue;
                    }
                    kept.Add(type);
                }

                return kept.ToArray();
            }
        }

        private static Type Ask(ITypeResolver resolver, string name, Type expected, bool ambiguous, Type[] candidates)
        {
            if (resolver == null) return null;

            Type chosen = resolver.Resolve(new TypeResolveArgs(name, expected, ambiguous, candidates));
            if (chosen == null) return null;

            // A resolver answer not assignable to the expected type is discarded and null
            // returned, the same rule Find applies.
            if (expected != null && expected != typeof(object) && !expected.IsAssignableFrom(chosen))
                return null;

            return chosen;
        }

        private static void Absorb()
        {
            if (_index == null)
                _index = new Dictionary<string, List<Type>>(StringComparer.Ordinal);

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int a = 0; a < assemblies.Length; ++a)
            {
                Assembly assembly = assemblies[a];
                string full = assembly.FullName;
                if (string.IsNullOrEmpty(full)) continue;
                // HashSet.Add returns false for an assembly seen before, so a rescan only indexes
                // newly loaded assemblies.
                if (!_assemblies.Add(full)) continue;

                Type[] types = SafeTypes(assembly);
                if (types == null) continue;

                for (int t = 0; t < types.Length; ++t)
                {
                    Type type = types[t];
                    if (!Include(type)) continue;

                    // Each type is indexed under its short name, under its full name when it has
                    // one, and under its XML tag when that differs from the short name.
                    Add(_index, type.Name, type);

                    if (!string.IsNullOrEmpty(type.FullName))
                        Add(_index, type.FullName, type);

                    string xmlTag = TypeNames.ToXmlTag(type);
                    if (!string.Equals(xmlTag, type.Name, StringComparison.Ordinal))
                        Add(_index, xmlTag, type);
                }
            }
        }

        private static bool Include(Type type)
        {
            if (type == null) return false;
            // Generic definitions, abstract types (static classes count as abstract), interfaces
            // and names containing '<' are left out, so only concrete types can be found by name.
            if (type.IsGenericTypeDefinition) return false;
            if (type.IsAbstract || type.IsInterface) return false;
            if (type.Name.IndexOf('<') >= 0) return false;
            return true;
        }

        private static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException rtle)
            {
                // A partial load still returns the types that did load; the failed slots in this
                // array are null and are dropped by Include.
                return rtle.Types;
            }
            catch
            {
                // Any other failure skips the assembly; its name is already recorded, so it is not
                // tried again.
                return null;
            }
        }

        private static void Add(Dictionary<string, List<Type>> index, string key, Type type)
        {
            if (string.IsNullOrEmpty(key)) return;

            List<Type> bucket;
            if (!index.TryGetValue(key, out bucket))
            {
                bucket = new List<Type>();
                index.Add(key, bucket);
            }
            // A type already in the bucket is not added twice. For example, a type with no
            // namespace has a FullName equal to its Name, and this check stops that from looking
            // like two candidates.
            if (!bucket.Contains(type)) bucket.Add(type);
        }
    }
}
