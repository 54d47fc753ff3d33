using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Architecture.Helper
{
    /// <summary>
    /// Resolves simple placeholder tokens in a message template using reflection.
    /// </summary>
    internal static class MessageTemplateResolver
    {
        /// <summary>
        /// A token must start with a letter or '@', and the lazy ".+?" ends it at the first
        /// "%&gt;". An empty token such as "&lt;%%&gt;" does not match and is copied through as
        /// text.
        /// </summary>
        private static readonly Regex _tokenPattern = new Regex("<%([A-Z@].+?)%>"
            , RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Replaces <c>&lt;%Property.Path%&gt;</c> tokens in the template with values resolved from the supplied source.
        /// </summary>
        /// <param name="template">The template string containing tokens.</param>
        /// <param name="source">The object used to resolve tokens (may be <c>null</c>).</param>
        /// <param name="missingText">The replacement text inserted when a token cannot be resolved.</param>
        /// <returns>The resolved template string.</returns>
        public static string Resolve(string template, object source, string missingText)
        {
            if (template == null)
                return string.Empty;

            var sb = new System.Text.StringBuilder();
            int cursor = 0;

            foreach (Match match in _tokenPattern.Matches(template))
            {
                if (match.Index > cursor)
                    sb.Append(template, cursor, match.Index - cursor);

                string token = match.Groups[1].Value.Trim();
                var value = ResolveToken(source, token);

                // A null source, an unknown member and a null member value all yield missingText.
                if (value == null)
                    sb.Append(missingText);
                else
                    sb.Append(value.ToString());

                cursor = match.Index + match.Length;
            }

            if (cursor < template.Length)
                sb.Append(template, cursor, template.Length - cursor);

            return sb.ToString();
        }

        private static object ResolveToken(object source, string token)
        {
            if (source == null || string.IsNullOrEmpty(token))
                return null;

            // Allow simple dotted member access, e.g. "Tracker.Name".
            object current = source;
            // Each dotted part is read from the previous result. For example, "Tracker.Name" reads
            // Tracker, then Name on that value; an empty part such as "a..b" resolves to null.
            string[] parts = token.Split('.');

            for (int i = 0; i < parts.Length; i++)
            {
                if (current == null)
                    return null;
                current = ReadMember(current, parts[i]);
            }

            return current;
        }

        private static object ReadMember(object source, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            var type = source.GetType();

            // Names are matched case-sensitively even though the token pattern ignores case.
            // Properties are checked before fields, and indexers are skipped.
            foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (string.Equals(pi.Name, name, StringComparison.Ordinal) && pi.GetIndexParameters().Length == 0)
                    return pi.GetValue(source, null);
            }

            foreach (FieldInfo fi in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (string.Equals(fi.Name, name, StringComparison.Ordinal))
                    return fi.GetValue(source);
            }

            return null;
        }
    }
}
