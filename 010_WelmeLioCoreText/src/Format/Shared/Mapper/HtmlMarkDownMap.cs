namespace WelmeLio.Core.Text.Format.Shared.Mapper
{
	using WelmeLio.Core.WEB.Markup.HTML.Constant;

	// HTML-name classification shared by the html→markdown conversion: which html element names are inline formatting, which
	// are transparent containers, and how the block names and attributes map back to their markdown equivalents.
	public static class HtmlMarkDownMap
	{
		// transparent containers carrying no markdown of their own; they only wrap their content.
		public static bool IsTransparent(TagID tag)
		{
			return tag == TagID.html || tag == TagID.body;
		}

		// inline emphasis spellings of strong (both render bold).
		public static bool IsStrong(TagID tag)
		{
			return tag == TagID.strong || tag == TagID.b;
		}

		// inline emphasis spellings of emphasis (both render italic).
		public static bool IsEmphasis(TagID tag)
		{
			return tag == TagID.em || tag == TagID.i;
		}

		// inline strike-through spellings.
		public static bool IsStrike(TagID tag)
		{
			return tag == TagID.del || tag == TagID.s || tag == TagID.strike;
		}

		// markdown atx heading level for a heading tag; empty for a non-heading element.
		public static string HeadingLevel(TagID tag)
		{
			switch(tag)
			{
				case TagID.h1:
					return "1";

				case TagID.h2:
					return "2";

				case TagID.h3:
					return "3";

				case TagID.h4:
					return "4";

				case TagID.h5:
					return "5";

				case TagID.h6:
					return "6";

				default:
					return string.Empty;
			}
		}

		// the html list name for an ordered or unordered list; empty for a non-list element.
		public static string ListName(TagID tag)
		{
			if(tag == TagID.ol)
				return "ol";

			if(tag == TagID.ul)
				return "ul";

			return string.Empty;
		}

		// the markdown list marker for a list element name; ordered lists are emitted with a 1. marker.
		public static string ListMarker(string listName)
		{
			// the compare is ordinal, so only exactly "ol" gets "1."; "OL", empty or any other
			// name gets "-".
			return string.Equals(listName, "ol", System.StringComparison.Ordinal) ? "1." : "-";
		}

		// normalize a html align attribute to its markdown value; false for an unrecognized alignment.
		public static bool TryAlign(string align, out string normal)
		{
			normal = string.Empty;

			// null or empty means no alignment, which counts as valid with an empty value; only a
			// non-empty unrecognized value returns false.
			if(string.IsNullOrEmpty(align))
				return true;

			if(string.Equals(align, "left", System.StringComparison.OrdinalIgnoreCase))
			{
				normal = "left";
				return true;
			}

			if(string.Equals(align, "right", System.StringComparison.OrdinalIgnoreCase))
			{
				normal = "right";
				return true;
			}

			if(string.Equals(align, "center", System.StringComparison.OrdinalIgnoreCase))
			{
				normal = "center";
				return true;
			}

			return false;
		}

		private const string LanguagePrefix = "language-";

		// extract the info string from a html class naming a fenced-code language; false for a class that is not a
		// single lone language (several classes are not representable as one fence info string).
		public static bool TryLanguage(string className, out string language)
		{
			language = string.Empty;

			// a missing class is accepted with no language, unlike a class that names something
			// else.
			if(string.IsNullOrEmpty(className))
				return true;

			if(!className.StartsWith(LanguagePrefix, System.StringComparison.Ordinal))
				return false;

			// a space means several classes, e.g. "language-cs highlight", so this is rejected
			// rather than cut down to one.
			if(className.IndexOf(' ') >= 0)
				return false;

			// e.g. "language-cs" gives "cs"; the bare prefix "language-" gives an empty language
			// and returns false.
			language = className.Substring(LanguagePrefix.Length);
			return language.Length > 0;
		}
	}
}
