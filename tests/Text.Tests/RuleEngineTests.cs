/*
 * Tests single text rules through the processor each rule builds: replace with case, whole-word
 * and search-type options, change case, removal by position, date replacement and number removal.
 * Apply asks a rule for its processor and runs it over one string with a new context, so each case
 * stands alone. One test checks that an edit to a rule held in a RuleSet reaches the next
 * processor and raises the set's change count.
 */
using System.IO;
using WelmeLio.Core.Text.RuleEngine;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Text.RuleEngine.Rules;
using Xunit;

namespace Text.Tests
{
	public class RuleEngineTests
	{
		private static string Apply(Rule_Base rule, string text)
		{
			return rule.GetProcessor().ProcessString(new ProcessorContext(), text);
		}

		/// <summary>
		/// With MatchCase off, "Cat" is replaced too; with it on, only "cat" is, and WholeWord also
		/// skips "concat". Wildcard mode takes ? as one character but takes |, { and } literally,
		/// so "a|b{2}" is replaced while "abb" is not. In Normal mode "." is literal, so "axb"
		/// stays.
		/// </summary>
		[Theory]
		[InlineData("cat", false, false, Rule_TextReplace.SearchOptions.Normal, "Cat concat cat.", "dog condog dog.")]
		[InlineData("cat", true, false, Rule_TextReplace.SearchOptions.Normal, "Cat concat cat.", "Cat condog dog.")]
		[InlineData("cat", true, true, Rule_TextReplace.SearchOptions.Normal, "Cat concat cat.", "Cat concat dog.")]
		[InlineData("c?t", false, true, Rule_TextReplace.SearchOptions.Wildcard, "cot cut scat", "dog dog scat")]
		[InlineData("a|b{2}", false, false, Rule_TextReplace.SearchOptions.Wildcard, "a|b{2} abb", "dog abb")]
		[InlineData("(\\w+)@(\\w+)", false, false, Rule_TextReplace.SearchOptions.Regular_Expression, "me@home", "home-me")]
		[InlineData("a.b", false, false, Rule_TextReplace.SearchOptions.Normal, "axb a.b", "axb $1")]
		public void ReplaceHonoursCaseWholeWordAndSearchType(string search, bool matchCase, bool wholeWord, Rule_TextReplace.SearchOptions type, string text, string expected)
		{
			// Regular-expression cases use "$2-$1" to swap the two groups. The Normal case whose
			// expected text holds "$1" uses "$1", to show that a plain replacement is inserted as
			// written. Every other case uses "dog".
			string replace = type == Rule_TextReplace.SearchOptions.Regular_Expression ? "$2-$1" : expected.Contains("$1") ? "$1" : "dog";
			var rule = new Rule_TextReplace { SearchFor = search, ReplaceWith = replace, MatchCase = matchCase, WholeWord = wholeWord, SearchType = type };

			Assert.Equal(expected, Apply(rule, text));
		}

		[Fact]
		public void InvalidPatternLeavesTextUnchanged()
		{
			// "(" is not a valid regular expression.
			var rule = new Rule_TextReplace { SearchFor = "(", ReplaceWith = "x", SearchType = Rule_TextReplace.SearchOptions.Regular_Expression };

			// The bad pattern does not throw out of the processor, and the text comes back
			// unchanged.
			Assert.Equal("a(b", Apply(rule, "a(b"));
		}

		/// <summary>
		/// The expected results show each mode: Sentence lowers the other letters and raises the
		/// first of each sentence; Title raises letters after a space or hyphen but not after an
		/// apostrophe; Capitalise raises first letters and leaves the rest as written, so
		/// "mcDONALD" becomes "McDONALD".
		/// </summary>
		[Theory]
		[InlineData(Rule_ChangeCase.CaseChange.Sentence, "hELLO world. it IS me", "Hello world. It is me")]
		[InlineData(Rule_ChangeCase.CaseChange.Title, "o'neil mcDONALD-smith", "O'neil Mcdonald-Smith")]
		[InlineData(Rule_ChangeCase.CaseChange.Capitalise, "o'neil mcDONALD", "O'neil McDONALD")]
		public void ChangeCaseRules(Rule_ChangeCase.CaseChange newCase, string text, string expected)
		{
			Assert.Equal(expected, Apply(new Rule_ChangeCase { NewCase = newCase }, text));
		}

		[Fact]
		public void EditingARuleRebuildsItsProcessorAndCountsAsAChange()
		{
			var ruleSet = new RuleSet();
			var rule = new Rule_TextReplace { SearchFor = "a", ReplaceWith = "b" };
			ruleSet.Rules.Add(rule);
			Assert.Equal("bb", Apply(rule, "aa"));
			int changes = ruleSet.ChangeCount;

			// Changing SearchFor after a processor was used must reach the next GetProcessor call
			// and must raise the set's ChangeCount.
			rule.SearchFor = "x";
			Assert.Equal("aa", Apply(rule, "aa"));
			Assert.True(ruleSet.ChangeCount > changes);

			rule.Enabled = false;
			// A disabled rule gives no processor at all.
			Assert.Null(rule.GetProcessor());
		}

		[Fact]
		public void KeepSectionEndOnShortTextKeepsNothingOfTheOffsetPart()
		{
			var rule = new Rule_TextRemove { ApplyTo = Rule_TextRemove.TextAnchor.KeepSectionEnd, Offset = 2, Length = 3 };

			// From offset 2, "abcd" has only "cd", two characters against a Length of 3; the
			// result keeps "ab" and nothing of "cd".
			Assert.Equal("ab", Apply(rule, "abcd"));
		}

		[Fact]
		public void DateTimeReplaceMatchesTheDateWhenOnlyTheActionIncludesTime()
		{
			var rule = new Rule_DateTimeReplace
			{
				Match = Rule_DateTimeReplace.ReplaceMatch.DateTime,
				MatchDateTime = new System.DateTime(2021, 3, 4, 10, 30, 0),
				MatchRegionName = "en-US",
				Action = Rule_DateTimeReplace.ReplaceOperation.Replace,
				ActionDateTime = new System.DateTime(2022, 5, 6, 8, 0, 0),
				ActionIncludeTime = true,
				OutputFormat = Rule_DateTimeReplace.Format.Custom,
				FormatCustom = "yyyy-MM-dd",
				FormatRegionName = "en-US"
			};

			// The text holds only a date, yet it matches the 10:30 MatchDateTime. The custom
			// format has no time part, so 08:00 is not written.
			Assert.Equal("due 2022-05-06 ok", Apply(rule, "due 03/04/2021 ok"));
		}

		[Fact]
		public void NumbersRemoveKeepsTheFrontNumberWithItsNonWordCharacters()
		{
			var rule = new Rule_NumbersRemove { RemoveFront = false, RemoveEnd = false, CentreAction = Rule_NumbersRemove.RemoveCentre.Remove, IncludeNonChars = true };

			// With RemoveFront off, "(12)" stays with its brackets; the centre "34" goes together
			// with the spaces around it, which joins "ab" and "cd".
			Assert.Equal("(12) abcd", Apply(rule, "(12) ab 34 cd"));
		}

		[Fact]
		public void RuleSetFileNameWithoutFolderStaysInTheCurrentFolder()
		{
			// The extension is changed to .ruleset, and no folder is added to a bare file name.
			Assert.Equal("mine.ruleset", RuleSet.CheckFileName("mine.txt"));
		}
	}
}
