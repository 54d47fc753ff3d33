using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Format.MarkDown.Parsing;

/// <summary>
/// Document‑scoped map from normalised link labels to link destinations and titles.
/// </summary>
internal sealed class MarkDownLinkMap
{
    /// <summary>
    /// Ordinal comparison is enough because every key has already been through Normalize.
    /// </summary>
    private readonly Dictionary<string, string[]> _links = new Dictionary<string, string[]>(StringComparer.Ordinal);
    /// <summary>
    /// Clears all stored reference definitions.
    /// </summary>
    public void Clear()
    {
        _links.Clear();
    }

    /// <summary>
    /// Stores a reference definition if the normalised label has not already been defined (first definition wins).
    /// </summary>
    /// <param name="label">The raw link label.</param>
    /// <param name="destination">The link destination.</param>
    /// <param name="title">The optional link title.</param>
    public void Add(string label, string destination, string title)
    {
        string key = Normalize(label);
        // An empty key is rejected, so all-whitespace labels are never stored; an existing key is
        // left untouched so the first definition wins.
        if (key.Length == 0 || _links.ContainsKey(key))
            return;
        // Nulls are stored as empty strings, so TryGet never hands out null.
        _links[key] = new string[]
        {
            destination ?? string.Empty,
            title ?? string.Empty
        };
    }

    /// <summary>
    /// Attempts to resolve a reference by its raw label.
    /// </summary>
    /// <param name="label">The raw link label.</param>
    /// <param name="destination">The resolved destination, or <see cref="string.Empty"/> if not found.</param>
    /// <param name="title">The resolved title, or <see cref="string.Empty"/> if not found.</param>
    /// <returns><c>true</c> if a definition was found; otherwise <c>false</c>.</returns>
    public bool TryGet(string label, out string destination, out string title)
    {
        // The outputs are assigned before any early return, so callers see empty strings on a
        // miss.
        destination = string.Empty;
        title = string.Empty;
        if (label == null)
            return false;
        string[] values;
        if (!_links.TryGetValue(Normalize(label), out values))
            return false;
        destination = values[0];
        title = values[1];
        return true;
    }

    /// <summary>
    /// Normalises a link label for case‑insensitive comparison per CommonMark:
    /// lower‑cases letters, trims leading/trailing whitespace, and collapses internal whitespace runs to a single space.
    /// </summary>
    /// <param name="label">The raw label text.</param>
    /// <returns>The normalised label.</returns>
    public static string Normalize(string label)
    {
        if (string.IsNullOrEmpty(label))
            return string.Empty;
        StringBuilder sb = new StringBuilder(label.Length);
        bool pendingSpace = false;
        for (int i = 0; i < label.Length; i++)
        {
            char c = label[i];
            if (MarkDownChars.IsWhite(c))
            {
                // Only a run after some kept character can yield a space, so leading whitespace is
                // dropped; a trailing run is never flushed because the space is written only
                // before the next kept character. For example, "  Foo \t Bar " becomes "foo bar".
                pendingSpace = sb.Length > 0;
                continue;
            }

            if (pendingSpace)
            {
                sb.Append(' ');
                pendingSpace = false;
            }

            // ASCII letters are lowered by offset, so 'A' (65) becomes 'a' (97); only characters
            // above 127 go through the invariant culture.
            if (c >= 'A' && c <= 'Z')
                c = (char)(c + 32);
            else if (c > 127)
                c = char.ToLowerInvariant(c);
            sb.Append(c);
        }

        return sb.ToString();
    }
}
