/*
 * Tests the string splitter on several separators with trimming and token reporting, and the
 * new-line splitter on mixed line breaks.
 */
using System.Linq;
using WelmeLio.Core.Text.Parsing.Splitter;
using Xunit;

namespace Text.Tests
{
	public class SplitterTests
	{
		[Fact]
		public void StringSplitterSplitsOnEverySeparatorTrimsAndDropsAnEmptyEnd()
		{
			// The separators are ";", "||" and an empty one, with spaces trimmed from each piece.
			// "||;" gives an empty piece between the two separators, and the final ";" adds no
			// empty last piece.
			var splitter = new StringSplitter(new[] { ";", "||", "" }, new[] { ' ' });

			Assert.Equal(new[] { "a", "b", "", "c" }, splitter.Split(" a ; b||;c;").ToArray());
		}

		[Fact]
		public void SplitTokenReportsTheSeparatorBeforeEachPiece()
		{
			var splitter = new StringSplitter(new[] { ",", "-" });

			var items = splitter.SplitToken("a,b-c").ToArray();
			Assert.Equal(new[] { "a", "b", "c" }, items.Select(i => i.Value));
			// The first piece has no separator before it, so its token is "".
			Assert.Equal(new[] { "", ",", "-" }, items.Select(i => i.Token));
		}

		[Fact]
		public void NewLineSplitterTreatsCrLfAsOneBreakAndKeepsBlankLines()
		{
			var splitter = new NewLineSplitter();

			// "\r\n" is one break, "\n\n" leaves a blank line, and a lone "\r" is a break too.
			Assert.Equal(new[] { "one", "two", "", "three", "four" }, splitter.Split("one\r\ntwo\n\nthree\rfour").ToArray());
		}
	}
}
