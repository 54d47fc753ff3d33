/*
 * Turns type names into the XML element names used for them, and checks a type against a name read
 * back from XML.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Text.SerialObject.Shared.Helper
{
    public static class TypeNames
    {
        public static string ToXmlTag(Type type)
        {
            if (type == null) return "Object";

            string name = type.Name;

            // Generic arity is cut off at the backtick, so Dictionary`2 becomes Dictionary.
            int tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);

            name = name.Replace('+', '.');

            return ToXmlTag(name);
        }

        public static string ToXmlTag(string name)
        {
            if (string.IsNullOrEmpty(name)) return "Item";

            StringBuilder sb = new StringBuilder(name.Length);
            // Each character is either kept or replaced by an underscore, so the length does not
            // change. The first character must be a letter or underscore, and later ones may also
            // be digits, dot or hyphen; "2D Point" becomes "_D_Point".
            for (int n = 0; n < name.Length; ++n)
            {
                char c = name[n];
                if (n == 0)
                {
                    if (char.IsLetter(c) || c == '_') sb.Append(c);
                    else sb.Append('_');
                }
                else
                {
                    if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '-') sb.Append(c);
                    else sb.Append('_');
                }
            }

            if (sb.Length == 0) return "Item";

            return sb.ToString();
        }

        public static bool Matches(Type type, string name)
        {
            if (type == null || string.IsNullOrEmpty(name)) return false;

            // All three comparisons are ordinal and case-sensitive, so "item" does not match a
            // type named Item.
            if (string.Equals(type.Name, name, StringComparison.Ordinal)) return true;
            if (string.Equals(type.FullName, name, StringComparison.Ordinal)) return true;
            if (string.Equals(ToXmlTag(type), name, StringComparison.Ordinal)) return true;

            return false;
        }
    }
}
