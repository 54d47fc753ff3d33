/*
 * Tests a Cleaner's element and text rules on small HTML pages. Clean builds a Cleaner from the
 * given element rules, runs it through CleanerRuleTests.Clean and squashes the formatted result
 * into one line, so assertions do not depend on the formatter's layout. The element tests cover
 * removing whole elements through nested tags of the same name, unwrapping tags, single tags,
 * removing attributes, and the first enabled rule winning with case-insensitive names. The text
 * test checks rule order and disabled rules; the last test checks that unreadable and absent files
 * throw.
 */
using System;
using System.IO;
using HTMLCleaner.Engine.RuleEngine;
using WelmeLio.Core.Text.RuleEngine.Rules;
using Xunit;

namespace HTMLCleaner.Tests
{
    public class CleanerActionTests
    {
        /// <summary>
        /// The Cleaner gets only element rules; the text rule test builds its own Cleaner instead.
        /// </summary>
        private static string Clean(string html, params ElementRule[] rules)
        {
            var cleaner = new Cleaner { Name = "t" };
            cleaner.ElementRules.AddRange(rules);
            return Squash(CleanerRuleTests.Clean(cleaner, html));
        }

        /// <summary>
        /// The formatter lays block elements out on lines of their own; the tests look past that.
        /// </summary>
        private static string Squash(string html)
        {
            // Strips every carriage return, line feed and tab, including any within text, so test
            // input avoids them.
            return html.Replace("\r", "").Replace("\n", "").Replace("\t", "");
        }

        [Fact]
        public void RemoveElementFollowsNestingOfItsOwnTag()
        {
            // The inner "</div>" must not end the outer element, or "c" and "d" would be left in
            // the output.
            var output = Clean("<html><body><div>a<div>b</div>c<p>d</p></div><p>after</p></body></html>",
                new ElementRule { Tags = "div", Action = ElementAction.RemoveElement });

            Assert.DoesNotContain("div", output);
            foreach (var gone in new[] { "a", "b", "c", "d" })
                Assert.DoesNotContain(">" + gone + "<", output);
            Assert.Contains("<p>after</p>", output);
        }

        [Fact]
        public void RemoveTagKeepsNestedContentAndOtherCloses()
        {
            // Both spans, outer and nested, are unwrapped; their text "x", "y" and "z" joins
            // inside the p.
            var output = Clean("<html><body><p><span>x<span>y</span>z</span></p><p>w</p></body></html>",
                new ElementRule { Tags = "span", Action = ElementAction.RemoveTag });

            Assert.Contains("<p>xyz</p>", output);
            Assert.Contains("<p>w</p>", output);
        }

        [Fact]
        public void RemoveTagKeepsTheSpaceAfterTheUnwrappedElement()
        {
            var output = Clean("<html><body><p>The <span>colour</span> of the sky.</p></body></html>",
                new ElementRule { Tags = "span", Action = ElementAction.RemoveTag });

            Assert.Contains("<p>The colour of the sky.</p>", output);
        }

        [Fact]
        public void SingleTagsAreRemovedWithoutSwallowingWhatFollows()
        {
            // img and br have no closing tag, so removing them must not reach the following text
            // "b" and "c".
            var output = Clean("<html><body><p>a<img src=\"i.png\">b<br>c</p><p>d</p></body></html>",
                new ElementRule { Tags = "img", Action = ElementAction.RemoveElement },
                new ElementRule { Tags = "br", Action = ElementAction.RemoveTag });

            Assert.DoesNotContain("img", output);
            Assert.DoesNotContain("br", output);
            Assert.Contains("<p>abc</p>", output);
            Assert.Contains("<p>d</p>", output);
        }

        [Fact]
        public void StarRemovesEveryAttributeOnlyOnTheNamedTag()
        {
            // "*" strips every attribute of a, while p, not named, keeps its id.
            var output = Clean("<html><body><p id=\"k\"><a href=\"u\" title=\"t\">link</a></p></body></html>",
                new ElementRule { Tags = "a", RemoveAttributes = "*" });

            Assert.Contains("<a>link</a>", output);
            Assert.Contains("id=\"k\"", output);
        }

        [Fact]
        public void FirstEnabledRuleDecidesAndNamesIgnoreCase()
        {
            var output = Clean("<html><body><p><B>bold</B> and <I>it</I></p></body></html>",
                new ElementRule { Tags = "b", Action = ElementAction.RemoveElement, Enabled = false },
                new ElementRule { Tags = "B; i", Action = ElementAction.RemoveTag },
                new ElementRule { Tags = "b", Action = ElementAction.RemoveElement });

            Assert.Contains("bold", output);
            Assert.Contains("and it", output);
            Assert.DoesNotContain("<b>", output, StringComparison.OrdinalIgnoreCase);
            Assert.DoesNotContain("<i>", output, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void TextRulesRunInOrderAndSkipDisabledOnes()
        {
            var cleaner = new Cleaner { Name = "t" };
            // The first rule also matches "Cat", so "Cat catalog cat" becomes "dog dogalog dog";
            // the whole-word second rule then gives "fox dogalog fox", and the disabled third rule
            // changes nothing.
            cleaner.TextRules.Add(new Rule_TextReplace { SearchFor = "cat", ReplaceWith = "dog" });
            cleaner.TextRules.Add(new Rule_TextReplace { SearchFor = "dog", ReplaceWith = "fox", WholeWord = true });
            cleaner.TextRules.Add(new Rule_TextReplace { SearchFor = "fox", ReplaceWith = "NO", Enabled = false });

            var output = Squash(CleanerRuleTests.Clean(cleaner, "<html><body><p>Cat catalog cat</p></body></html>"));

            Assert.Contains("fox dogalog fox", output);
        }

        [Fact]
        public void UnreadableCleanerFileThrows()
        {
            // GetTempFileName creates the file, which is then filled with text that is not a
            // cleaner.
            var fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllText(fileName, "not a cleaner");
                // ThrowsAny accepts any exception type raised while reading.
                Assert.ThrowsAny<Exception>(() => Cleaner.FromFile(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
            // Once the file is deleted, FromFile throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => Cleaner.FromFile(fileName));
        }
    }
}
