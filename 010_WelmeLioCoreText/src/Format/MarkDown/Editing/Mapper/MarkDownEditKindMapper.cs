/*
 * Translates an abstract edit kind into what editing code needs to know about it: its family, the
 * layout tag it matches, the tag that opens it, its inline delimiter and its heading level. Every
 * method is a plain switch over MarkDownEditKind, so a kind missing from a switch falls to that
 * switch's default result.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Document;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Editing.Mapper
{
	public static class MarkDownEditKindMapper
	{
		/// <summary>
		/// Inline kinds wrap text in delimiters. External kinds (link, image, code block, table)
		/// are taken as whole node spans by ScopeSelection. Every unlisted kind, including
		/// headings, quote, lists and rule, lands in Block.
		/// </summary>
		public static MarkDownEditFamily Family(MarkDownEditKind kind)
		{
			switch(kind)
			{
				case MarkDownEditKind.Bold:
				case MarkDownEditKind.Italic:
				case MarkDownEditKind.Strike:
				case MarkDownEditKind.Code:
					return(MarkDownEditFamily.Inline);
				case MarkDownEditKind.Link:
				case MarkDownEditKind.Image:
					return(MarkDownEditFamily.InlineExternal);
				case MarkDownEditKind.CodeBlock:
				case MarkDownEditKind.Table:
					return(MarkDownEditFamily.BlockExternal);
				default:
					return(MarkDownEditFamily.Block);
			}
		}

		/// <summary>
		/// True for both Block and BlockExternal, so CodeBlock and Table count as blocks as well as
		/// externals.
		/// </summary>
		public static bool IsBlock(MarkDownEditKind kind)
		{
			MarkDownEditFamily family = Family(kind);

			return(family == MarkDownEditFamily.Block || family == MarkDownEditFamily.BlockExternal);
		}

		public static bool IsExternal(MarkDownEditKind kind)
		{
			MarkDownEditFamily family = Family(kind);

			return(family == MarkDownEditFamily.InlineExternal || family == MarkDownEditFamily.BlockExternal);
		}

		/// <summary>
		/// A null node never matches, so a lookup result can be passed straight in.
		/// </summary>
		public static bool Matches(MarkDownEditKind kind, MarkDownLayoutNode node)
		{
			if(node == null)
				return(false);

			return(Matches(kind, node.Tag));
		}

		/// <summary>
		/// Each kind accepts exactly one tag; Heading3 matches only Header3, not other heading
		/// levels, and unlisted kinds match nothing.
		/// </summary>
		public static bool Matches(MarkDownEditKind kind, TagID tag)
		{
			switch(kind)
			{
				case MarkDownEditKind.Bold:
					return(tag == TagID.Strong);
				case MarkDownEditKind.Italic:
					return(tag == TagID.Emphasis);
				case MarkDownEditKind.Strike:
					return(tag == TagID.Strike);
				case MarkDownEditKind.Code:
					return(tag == TagID.CodeSpan);
				case MarkDownEditKind.Heading1:
					return(tag == TagID.Header1);
				case MarkDownEditKind.Heading2:
					return(tag == TagID.Header2);
				case MarkDownEditKind.Heading3:
					return(tag == TagID.Header3);
				case MarkDownEditKind.Heading4:
					return(tag == TagID.Header4);
				case MarkDownEditKind.Heading5:
					return(tag == TagID.Header5);
				case MarkDownEditKind.Heading6:
					return(tag == TagID.Header6);
				case MarkDownEditKind.Quote:
					return(tag == TagID.BlockQuote);
				case MarkDownEditKind.BulletList:
					return(tag == TagID.BulletList);
				case MarkDownEditKind.NumberList:
					return(tag == TagID.OrderedList);
				case MarkDownEditKind.TaskList:
					return(tag == TagID.TaskList);
				case MarkDownEditKind.Rule:
					return(tag == TagID.ThematicBreak);
				case MarkDownEditKind.Link:
					return(tag == TagID.Link);
				case MarkDownEditKind.Image:
					return(tag == TagID.Image);
				case MarkDownEditKind.CodeBlock:
					return(tag == TagID.CodeBlock);
				case MarkDownEditKind.Table:
					return(tag == TagID.Table);
				default:
					return(false);
			}
		}

		/// <summary>
		/// Code, headings, quote, the lists and rule have no case here and yield TagID.None.
		/// </summary>
		public static TagID OpenTag(MarkDownEditKind kind)
		{
			switch(kind)
			{
				case MarkDownEditKind.Image:
					return(TagID.Image);
				case MarkDownEditKind.CodeBlock:
					return(TagID.CodeBlock);
				case MarkDownEditKind.Table:
					return(TagID.Table);
				case MarkDownEditKind.Link:
					return(TagID.Link);
				case MarkDownEditKind.Bold:
					return(TagID.Strong);
				case MarkDownEditKind.Italic:
					return(TagID.Emphasis);
				case MarkDownEditKind.Strike:
					return(TagID.Strike);
			}

			return(TagID.None);
		}

		/// <summary>
		/// Only the four inline kinds have a delimiter string; every other kind gets an empty
		/// string.
		/// </summary>
		public static string Marker(MarkDownEditKind kind)
		{
			switch(kind)
			{
				case MarkDownEditKind.Bold:
					return("**");
				case MarkDownEditKind.Italic:
					return("*");
				case MarkDownEditKind.Strike:
					return("~~");
				case MarkDownEditKind.Code:
					return("`");
			}

			return(string.Empty);
		}

		/// <summary>
		/// Maps Heading1 through Heading6 onto 1 through 6, so 0 means the kind is not a heading.
		/// </summary>
		public static int HeadingLevel(MarkDownEditKind kind)
		{
			switch(kind)
			{
				case MarkDownEditKind.Heading1:
					return(1);
				case MarkDownEditKind.Heading2:
					return(2);
				case MarkDownEditKind.Heading3:
					return(3);
				case MarkDownEditKind.Heading4:
					return(4);
				case MarkDownEditKind.Heading5:
					return(5);
				case MarkDownEditKind.Heading6:
					return(6);
			}

			return(0);
		}
	}
}
