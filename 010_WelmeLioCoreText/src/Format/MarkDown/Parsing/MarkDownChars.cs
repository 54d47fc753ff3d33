/*
 * Classifies characters for the CommonMark delimiter and link rules. ASCII punctuation and letters
 * or digits are looked up in two 128-entry tables that the static constructor fills once.
 * Characters at or above 128 fall back to Unicode categories or char.IsLetterOrDigit.
 */
using System.Globalization;
namespace WelmeLio.Core.Text.Format.MarkDown.Parsing {
/// <summary>
/// Character classifications used by the CommonMark delimiter and link rules.
/// </summary>
internal static class MarkDownChars {
	private static readonly bool[] _punct;
	private static readonly bool[] _ascii;

	static MarkDownChars() {
		// Both tables are indexed by character code, so only codes below 128 may be looked up;
		// each caller checks c < 128 first.
		_punct = new bool[128];
		_ascii = new bool[128];
		const string punctuation = "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
		for (int i = 0; i < punctuation.Length; i++) _punct[punctuation[i]] = true;
		for (int i = '0'; i <= '9'; i++) _ascii[i] = true;
		for (int i = 'A'; i <= 'Z'; i++) _ascii[i] = true;
		for (int i = 'a'; i <= 'z'; i++) _ascii[i] = true;
	}

	public static bool IsPunct(char c) {
		if (c < 128) return _punct[c];
		// Outside ASCII, the Unicode punctuation categories count as punctuation.
		switch (CharUnicodeInfo.GetUnicodeCategory(c)) {
			case UnicodeCategory.ConnectorPunctuation:
			case UnicodeCategory.DashPunctuation:
			case UnicodeCategory.OpenPunctuation:
			case UnicodeCategory.ClosePunctuation:
			case UnicodeCategory.InitialQuotePunctuation:
			case UnicodeCategory.FinalQuotePunctuation:
			case UnicodeCategory.OtherPunctuation:
				return true;
		}
		return false;
	}

	public static bool IsWhite(char c) {
		// Only these five ASCII characters count as white. Above ASCII, space separators such as
		// U+00A0 also count.
		if (c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f') return true;
		if (c < 128) return false;
		return CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.SpaceSeparator;
	}

	public static bool IsAsciiLetter(char c) {
		return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
	}

	public static bool IsDigit(char c) {
		return c >= '0' && c <= '9';
	}

	public static bool IsAlnum(char c) {
		if (c < 128) return _ascii[c];
		return char.IsLetterOrDigit(c);
	}

	public static char Lower(char c) {
		// Only ASCII capitals are shifted, e.g. 'A' (65) + 32 gives 'a' (97). Every other
		// character, including non-ASCII capitals, is returned unchanged.
		return c >= 'A' && c <= 'Z' ? (char) (c + 32) : c;
	}
}
}
