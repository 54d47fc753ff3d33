/*
 * Answers whether a named instance property or field of a type carries [XmlAttribute] on its own
 * declaration. It uses a per-type map built once by reflection and kept in a shared cache. The map
 * only ever holds true entries, so any name missing from it, or a null type or empty name, gives
 * false. Names are matched ordinally, so case counts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Helper
{
    /// <summary>
    /// Instance members whose declarations carry [XmlAttribute] on the type itself,
    /// decided once per type.
    /// </summary>
    internal static class MemberStyle
    {
        /// <summary>
        /// A single lock covers both the cache lookup and the build, so two threads cannot add the
        /// same type twice.
        /// </summary>
        private static readonly object _syncLock = new object();

        private static readonly Dictionary<Type, Dictionary<string, bool>> _cache
            = new Dictionary<Type, Dictionary<string, bool>>();

        public static bool IsXmlAttribute(Type type, string name)
        {
            if (type == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            bool style;
            // TryGetValue followed by the value covers both cases: a missing name and a stored
            // flag.
            return Map(type).TryGetValue(name, out style) && style;
        }

        private static Dictionary<string, bool> Map(Type type)
        {
            Dictionary<string, bool> result;
            lock (_syncLock)
            {
                if (_cache.TryGetValue(type, out result))
                {
                    return result;
                }
                result = Build(type);
                _cache.Add(type, result);
            }
            return result;
        }

        private static Dictionary<string, bool> Build(Type type)
        {
            var map = new Dictionary<string, bool>(StringComparer.Ordinal);
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            var properties = type.GetProperties(flags);
            for (int i = 0; i < properties.Length; i++)
            {
                // With inherit set to false, an [XmlAttribute] on an overridden base member does
                // not count for the override.
                if (properties[i].IsDefined(typeof(XmlAttributeAttribute), false))
                {
                    map[properties[i].Name] = true;
                }
            }

            var fields = type.GetFields(flags);
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].IsDefined(typeof(XmlAttributeAttribute), false))
                {
                    map[fields[i].Name] = true;
                }
            }

            return map;
        }
    }
}
