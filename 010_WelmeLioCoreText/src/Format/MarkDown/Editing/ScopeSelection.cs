/*
 * Works out which range of the text an edit of a given kind should act on, from the user's
 * selection and a layout of Markdown nodes. Resolve clamps the selection, then chooses by kind: a
 * whole matching node for external kinds, a rule or its line, nodes or words for inline kinds, and
 * lines, list items or paragraphs for blocks. Each path ends in Span, which yields an immutable
 * result whose Focus is an offset within the scope.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.MarkDown.Document;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Mapper;

namespace WelmeLio.Core.Text.Format.MarkDown.Editing
{
	public sealed class ScopeSelection
	{
		private readonly int _start;
		private readonly int _length;
		private readonly int _focus;
		private readonly int _focusLength;
		private readonly MarkDownLayoutNode _begin;
		private readonly MarkDownLayoutNode _end;

		/// <summary>
		/// Clamps the values so that 0 &lt;= Focus &lt;= Length and Focus + FocusLength &lt;=
		/// Length; length 5, focus 7 and focusLength 3 become focus 5 and focusLength 0.
		/// </summary>
		public ScopeSelection(int start, int length, int focus, int focusLength, MarkDownLayoutNode begin, MarkDownLayoutNode end)
		{
			if(start < 0)
				start = 0;

			if(length < 0)
				length = 0;

			if(focus < 0)
				focus = 0;

			if(focus > length)
				focus = length;

			if(focusLength < 0)
				focusLength = 0;

			if(focus + focusLength > length)
				focusLength = length - focus;

			_start = start;
			_length = length;
			_focus = focus;
			_focusLength = focusLength;
			_begin = begin;
			_end = end;
		}

		public int Start
		{ get { return(_start); } }

		public int Length
		{ get { return(_length); } }

		public int Focus
		{ get { return(_focus); } }

		public int FocusLength
		{ get { return(_focusLength); } }

		public MarkDownLayoutNode Begin
		{ get { return(_begin); } }

		public MarkDownLayoutNode End
		{ get { return(_end); } }

		public static ScopeSelection Resolve(string text, MarkDownLayout document, int start, int length, MarkDownEditKind kind)
		{
			if(text == null)
				text = string.Empty;

			if(start < 0)
				start = 0;

			if(start > text.Length)
				start = text.Length;

			if(length < 0)
				length = 0;

			if(start + length > text.Length)
				length = text.Length - start;

			// Begin and End are the layout nodes under the first and last selected character; an
			// empty selection uses the caret for both.
			MarkDownLayoutNode beginNode = (document == null) ? null : document.Find(start);
			MarkDownLayoutNode endNode = (document == null) ? null : document.Find((length == 0) ? start : start + length - 1);
			// A matching node is looked for at the start first and, failing that, at the last
			// selected character.
			MarkDownLayoutNode marker = MarkDownLayoutNodes.Match(document, start, kind);

			if(marker == null && length > 0)
				marker = MarkDownLayoutNodes.Match(document, start + length - 1, kind);

			// For link, image, code block and table, touching a matching node anywhere selects
			// that node whole, with focus covering all of it.
			if(MarkDownEditKindMapper.IsExternal(kind) && marker != null)
				return(Span(marker.Position, MarkDownLayoutNodes.Extent(marker), 0, MarkDownLayoutNodes.Extent(marker) - marker.Position, beginNode, endNode));

			if(kind == MarkDownEditKind.Rule)
				return(Rule(text, document, start, beginNode, endNode));

			if(kind == MarkDownEditKind.Table && length == 0)
				return(Span(start, start, 0, 0, beginNode, endNode));

			if(MarkDownEditKindMapper.IsBlock(kind))
				return(ResolveBlock(text, document, start, length, kind, beginNode, endNode));

			return(ResolveInline(text, document, start, length, kind, beginNode, endNode));
		}

		private static ScopeSelection ResolveInline(string text, MarkDownLayout document, int start, int length, MarkDownEditKind kind, MarkDownLayoutNode begin, MarkDownLayoutNode end)
		{
			// With only a caret, a matching node around it is taken whole; otherwise the word
			// touching the caret is.
			if(length == 0)
			{
				MarkDownLayoutNode marker = MarkDownLayoutNodes.Match(document, start, kind);

				if(marker != null)
				{
					int extent = MarkDownLayoutNodes.Extent(marker);

					return(Span(marker.Position, extent, 0, extent - marker.Position, begin, end));
				}

				int left = WordStart(text, start), right = WordEnd(text, start);

				return(Span(left, right, 0, right - left, begin, end));
			}

			List<MarkDownLayoutNode> nodes = new List<MarkDownLayoutNode>();

			if(document != null)
				MarkDownLayoutNodes.Collect(document, start, start + length, kind, nodes);

			// If one matching node covers the whole selection, the scope grows to every matching
			// node over it while Focus marks the selection: selection [10,14) in a node at 8 with
			// extent 20 gives Start 8, Length 12, Focus 2, FocusLength 4.
			for(int index = 0; index < nodes.Count; index++)
			{
				int extent = MarkDownLayoutNodes.Extent(nodes[index]);

				if(nodes[index].Position <= start && extent >= start + length)
				{
					int localStart = start, localEnd = start + length, scopeStart = localStart, scopeEnd = localEnd;

					Widen(document, localStart, localEnd, kind, ref scopeStart, ref scopeEnd);

					return(Span(scopeStart, scopeEnd, localStart - scopeStart, localEnd - localStart, begin, end));
				}
			}

			if(nodes.Count == 0)
				return(Span(start, start + length, 0, length, begin, end));

			// Nodes only partly overlap the selection, so the scope becomes the union of the
			// selection and those nodes, with focus spanning all of it.
			int widened = start, widenedEnd = start + length;

			for(int index = 0; index < nodes.Count; index++)
			{
				int extent = MarkDownLayoutNodes.Extent(nodes[index]);

				if(nodes[index].Position < widened)
					widened = nodes[index].Position;

				if(extent > widenedEnd)
					widenedEnd = extent;
			}

			return(Span(widened, widenedEnd, 0, widenedEnd - widened, begin, end));
		}

		private static ScopeSelection ResolveBlock(string text, MarkDownLayout document, int start, int length, MarkDownEditKind kind, MarkDownLayoutNode begin, MarkDownLayoutNode end)
		{
			int left, right;

			// A list kind with a selection uses the list item span when TryItemSpan finds one.
			if(length > 0 && IsList(kind) && MarkDownList.TryItemSpan(text, start, length, out left, out right))
				return(Span(left, right, 0, right - left, begin, end));

			if(length > 0)
			{
				List<MarkDownLayoutNode> nodes = new List<MarkDownLayoutNode>();

				if(document != null)
					MarkDownLayoutNodes.Collect(document, start, start + length, kind, nodes);

				// With no matching nodes, the scope is the full lines from the start's line
				// through the line of the last selected character.
				if(nodes.Count == 0)
				{
					left = LineStart(text, start);
					right = LineEnd(text, start + length - 1);

					return(Span(left, right, 0, right - left, begin, end));
				}
			}

			// Otherwise each side is bounded by its paragraph, tightened to a matching node found
			// there, then widened to whole lines.
			left = Bound(text, document, start, kind, false);
			right = Bound(text, document, (length == 0) ? start : start + length - 1, kind, true);

			if(right < left)
				right = left;

			left = LineStart(text, left);
			// LineExtent keeps a right bound that sits just past a line break on the line that
			// break ends, not the following line.
			right = LineExtent(text, right);

			return(Span(left, right, 0, right - left, begin, end));
		}

		private static bool IsList(MarkDownEditKind kind)
		{ return(kind == MarkDownEditKind.BulletList || kind == MarkDownEditKind.NumberList || kind == MarkDownEditKind.TaskList); }

		/// <summary>
		/// An existing rule under the caret is selected whole; otherwise the caret's line becomes
		/// the scope, with an empty focus at the caret's offset in it.
		/// </summary>
		private static ScopeSelection Rule(string text, MarkDownLayout document, int caret, MarkDownLayoutNode begin, MarkDownLayoutNode end)
		{
			MarkDownLayoutNode marker = MarkDownLayoutNodes.Match(document, caret, MarkDownEditKind.Rule);

			if(marker != null)
				return(Span(marker.Position, MarkDownLayoutNodes.Extent(marker), 0, MarkDownLayoutNodes.Extent(marker) - marker.Position, begin, end));

			int left = LineStart(text, caret), right = LineEnd(text, left);

			return(Span(left, right, caret - left, 0, begin, end));
		}

		private static void Widen(MarkDownLayout document, int start, int end, MarkDownEditKind kind, ref int scopeStart, ref int scopeEnd)
		{
			if(document == null)
				return;

			List<MarkDownLayoutNode> nodes = new List<MarkDownLayoutNode>();
			MarkDownLayoutNodes.Collect(document, start, end, kind, nodes);

			for(int index = 0; index < nodes.Count; index++)
			{
				if(nodes[index].Position < scopeStart)
					scopeStart = nodes[index].Position;

				int extent = MarkDownLayoutNodes.Extent(nodes[index]);
				if(extent > scopeEnd)
					scopeEnd = extent;
			}
		}

		private static int Bound(string text, MarkDownLayout document, int point, MarkDownEditKind kind, bool end)
		{
			if(point < 0)
				point = 0;

			if(point > text.Length)
				point = text.Length;

			// The fallback is a paragraph bound for block kinds and a word bound otherwise. A node
			// found at point can only pull the bound inward, taking the later start or the earlier
			// end; paragraph start 40 and node start 30 give 40.
			int fallback = (MarkDownEditKindMapper.IsBlock(kind)) ? (end ? ParagraphEnd(text, point) : ParagraphStart(text, point)) : (end ? WordEnd(text, point) : WordStart(text, point));
			MarkDownLayoutNode marker = MarkDownLayoutNodes.Match(document, point, kind);

			if(marker == null)
				return(fallback);

			int extent = end ? MarkDownLayoutNodes.Extent(marker) : marker.Position;

			if(end)
				return((extent < fallback) ? extent : fallback);

			return((extent > fallback) ? extent : fallback);
		}

		private static int WordStart(string text, int position)
		{
			if(position > text.Length)
				position = text.Length;

			// A caret right after a word counts as inside it: in "foo bar" position 3 steps back
			// to 2, then walks to 0.
			if((position == text.Length || !IsWord(text[position])) && position > 0 && IsWord(text[position - 1]))
				position--;

			while(position > 0 && IsWord(text[position - 1]))
				position--;

			return(position);
		}

		private static int WordEnd(string text, int position)
		{
			if(position > text.Length)
				position = text.Length;

			// When the caret sits just after a word, that position already is the word's end, so
			// "foo bar" at 3 gives 3 and the word [0,3) is chosen.
			if((position == text.Length || !IsWord(text[position])) && position > 0 && IsWord(text[position - 1]))
				return(position);

			while(position < text.Length && IsWord(text[position]))
				position++;

			return(position);
		}

		/// <summary>
		/// A blank line is its own paragraph; otherwise walks up line by line and stops at the
		/// first line below a blank one or at the top of the text.
		/// </summary>
		private static int ParagraphStart(string text, int position)
		{
			int start = LineStart(text, position);

			if(Blank(text, start, LineEnd(text, start)))
				return(start);

			while(start > 0)
			{
				int line = LineStart(text, BreakBack(text, start));

				if(Blank(text, line, LineEnd(text, line)) || line == start)
					break;

				start = line;
			}

			return(start);
		}

		private static int ParagraphEnd(string text, int position)
		{
			int start = LineStart(text, position), end = LineEnd(text, start);

			if(Blank(text, start, end))
				return(end);

			// Extends line by line until the next line is blank or the text ends, so the result is
			// the end of the last non-blank line, before its break.
			while(end < text.Length)
			{
				int next = SkipBreak(text, end);

				if(next >= text.Length || next == end)
					break;

				int lineEnd = LineEnd(text, next);

				if(Blank(text, next, lineEnd))
					break;

				end = lineEnd;
			}

			return(end);
		}

		private static int LineStart(string text, int position)
		{
			if(position > text.Length)
				position = text.Length;

			if(position < 0)
				position = 0;

			while(position > 0 && text[position - 1] != '\n' && text[position - 1] != '\r')
				position--;

			return(position);
		}

		private static int LineEnd(string text, int position)
		{
			while(position < text.Length && text[position] != '\n' && text[position] != '\r')
				position++;

			return(position);
		}

		private static int LineExtent(string text, int position)
		{
			// For "ab\r\ncd" at 4, steps back over the \r\n pair to 2 and returns 2, the end of
			// "ab", instead of moving on to "cd".
			if(position > 0 && position <= text.Length && (text[position - 1] == '\n' || text[position - 1] == '\r'))
			{
				position--;

				if(position > 0 && text[position] == '\n' && text[position - 1] == '\r')
					position--;

				return(LineEnd(text, position));
			}

			return(LineEnd(text, position));
		}

		private static int SkipBreak(string text, int position)
		{
			if(position >= text.Length)
				return(position);

			if(text[position] == '\r' && position + 1 < text.Length && text[position + 1] == '\n')
				return(position + 2);

			if(text[position] == '\n' || text[position] == '\r')
				return(position + 1);

			return(position);
		}

		/// <summary>
		/// Returns the index of the break ending the previous line, or the \r of a \r\n pair, so
		/// LineStart on it finds that line's start.
		/// </summary>
		private static int BreakBack(string text, int lineStart)
		{
			if(lineStart <= 0)
				return(0);

			int position = lineStart - 1;

			if(position > 0 && text[position] == '\n' && text[position - 1] == '\r')
				position--;

			return(position);
		}

		private static bool Blank(string text, int start, int end)
		{
			for(int index = start; index < end; index++)
				if(!char.IsWhiteSpace(text[index]))
					return(false);

			return(true);
		}

		/// <summary>
		/// Only letters and digits form words, so underscores and punctuation end a word.
		/// </summary>
		private static bool IsWord(char value)
		{ return(char.IsLetterOrDigit(value)); }

		/// <summary>
		/// Takes an end offset rather than a length; an end before start gives an empty scope.
		/// </summary>
		private static ScopeSelection Span(int start, int end, int focus, int focusLength, MarkDownLayoutNode begin, MarkDownLayoutNode endNode)
		{
			if(end < start)
				end = start;

			return(new ScopeSelection(start, end - start, focus, focusLength, begin, endNode));
		}
	}
}
