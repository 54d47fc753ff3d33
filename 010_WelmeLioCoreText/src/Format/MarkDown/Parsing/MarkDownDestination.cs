using System.Text;
namespace WelmeLio.Core.Text.Format.MarkDown.Parsing {
/// <summary>
/// Reads link destinations and titles with the CommonMark bracket and quote rules.
/// </summary>
internal static class MarkDownDestination {
	/// <summary>
	/// Reads a destination starting at <paramref name="index" />. On success the
	/// processed destination is returned and <paramref name="after" /> points
	/// beyond it. Angle brackets are removed and backslash escapes are resolved.
	/// </summary>
	public static bool Read(string source, int index, int limit, bool closeParen,
			out int after, out string destination) {
		after = index;
		destination = string.Empty;
		if (source == null || index >= limit) return false;
		int start;
		if (source[index] == '<') {
			start = index + 1;
			index++;
			// A bracketed destination may not hold a line break or a second '<', and if no '>'
			// follows it fails.
			while (index < limit && source[index] != '>' && source[index] != '\n' && source[index] != '<') {
				index++;
			}
			if (index >= limit || source[index] != '>') return false;
			destination = Unescape(source.Substring(start, index - start));
			after = index + 1;
			return true;
		}
		start = index;
		// An unbracketed destination cannot fail; it may come back empty when the first character
		// already ends it.
		index = End(source, index, limit, closeParen);
		destination = Unescape(source.Substring(start, index - start));
		after = index;
		return true;
	}

	/// <summary>
	/// Removes backslashes in front of punctuation, which is all the escaping
	/// CommonMark allows inside a destination and a title.
	/// </summary>
	public static string Unescape(string value) {
		if (string.IsNullOrEmpty(value) || value.IndexOf('\\') < 0) return value ?? string.Empty;
		var builder = new StringBuilder(value.Length);
		for (int i = 0; i < value.Length; i++) {
			// A backslash before a non-punctuation character, or at the very end, stays as it is,
			// so "a\b" is kept whole.
			if (value[i] == '\\' && i + 1 < value.Length && MarkDownChars.IsPunct(value[i + 1])) {
				builder.Append(value[i + 1]);
				i++;
			} else {
				builder.Append(value[i]);
			}
		}
		return builder.ToString();
	}

	// A destination without angle brackets runs until a line break, an
	// unbalanced closing parenthesis, or a space that is followed only by an
	// optional title and the end of the link.
	private static int End(string source, int index, int limit, bool closeParen) {
		if (source == null) return index;
		// The limit is clamped to the string length, so Stops and ClosedTitle never index past the
		// end.
		if (limit > source.Length) limit = source.Length;
		int depth = 0;
		while (index < limit) {
			// An escaped character is skipped as a pair, so "\)" never closes the link and "\("
			// never raises the depth.
			if (source[index] == '\\' && index + 1 < limit) {
				index += 2;
				continue;
			}
			if (source[index] == '\n') break;
			if (source[index] == '(') {
				depth++;
				index++;
				continue;
			}
			if (source[index] == ')') {
				// With depth 0, a ')' ends the link only when closeParen is set; otherwise it is
				// kept as part of the destination.
				if (closeParen && depth == 0) break;
				if (depth > 0) depth--;
				index++;
				continue;
			}
			// A space inside the destination is kept unless only an optional title and the end of
			// the link come after it; for example "a b)" stays whole.
			if ((source[index] == ' ' || source[index] == '\t') && depth == 0 &&
					Stops(source, index, limit, closeParen)) {
				break;
			}
			index++;
		}
		return index;
	}

	private static bool Stops(string source, int index, int limit, bool closeParen) {
		int pos = Skip(source, index, limit);
		if (pos >= limit || source[pos] == '\n') return true;
		if (closeParen && source[pos] == ')') return true;
		int after;
		switch (source[pos]) {
			case '"':
			case '\'':
			case '(':
				if (!ClosedTitle(source, pos, limit, out after)) return false;
				pos = Skip(source, after, limit);
				return closeParen ? (pos < limit && source[pos] == ')') : (pos >= limit || source[pos] == '\n');
		}
		return false;
	}

	private static bool ClosedTitle(string source, int index, int limit, out int after) {
		after = index;
		if (index >= limit) return false;
		char opener = source[index];
		char closer = opener == '(' ? ')' : opener;
		// Parenthesised titles start at depth 1 and must balance, so "(a (b) c)" closes only at
		// its last ')'.
		int depth = closer == ')' ? 1 : 0;
		for (int i = index + 1; i < limit; i++) {
			if (source[i] == '\\' && i + 1 < limit) {
				i++;
				continue;
			}
			// A title that crosses a line break is not treated as closed.
			if (source[i] == '\n') return false;
			if (closer == ')') {
				if (source[i] == '(') depth++;
				else if (source[i] == ')') {
					depth--;
					if (depth == 0) {
						after = i + 1;
						return true;
					}
				}
			} else if (source[i] == closer) {
				after = i + 1;
				return true;
			}
		}
		return false;
	}

	private static int Skip(string source, int index, int limit) {
		while (index < limit && (source[index] == ' ' || source[index] == '\t')) index++;
		return index;
	}
}
}
