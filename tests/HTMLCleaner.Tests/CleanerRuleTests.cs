/*
 * Tests the cleaner's element, attribute and text rules end to end on one small page. MakeCleaner
 * builds a cleaner, and Clean saves it to a temporary file and reads it back. Clean then parses
 * the HTML into a document and pumps the document's nodes through the cleaner's processor into a
 * formatter that writes to a string. The two facts differ only in the RemoveEmpty and
 * RemoveComments options, so the comment and the empty paragraph in Page show what each option
 * does.
 */
using System.IO;
using HTMLCleaner.Engine.Processor;
using HTMLCleaner.Engine.RuleEngine;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using Xunit;

namespace HTMLCleaner.Tests
{
    public class CleanerRuleTests
    {
        /// <summary>
        /// Page holds one case for each rule: a script in the head, inline style and class
        /// attributes, a font and a span whose text must survive, a comment, an empty paragraph and
        /// the word pounds.
        /// </summary>
        private const string Page =
            "<html><head><title>T</title><script>var a = 1;</script></head>" +
            "<body><!-- note --><p style=\"color:red\" id=\"first\"><font face=\"Arial\">Hello <b>world</b></font></p>" +
            "<p></p><div class=\"x\"><span>5 pounds</span></div></body></html>";

        private static Cleaner MakeCleaner(bool removeEmpty, bool removeComments)
        {
            var cleaner = new Cleaner { Name = "test" };
            cleaner.FormattingOptions.RemoveEmpty = removeEmpty;
            cleaner.FormattingOptions.RemoveComments = removeComments;
            // Tag lists are given both space-separated and comma-separated here, so both forms are
            // exercised.
            cleaner.ElementRules.Add(new ElementRule { Tags = "script style", Action = ElementAction.RemoveElement });
            // RemoveTag drops the font and span tags, but the tests expect their text to stay:
            // "Hello", and "5 pounds" turned into "5 GBP".
            cleaner.ElementRules.Add(new ElementRule { Tags = "font, span", Action = ElementAction.RemoveTag });
            // "*" applies to every element; id is not named, so id="first" is expected to survive.
            cleaner.ElementRules.Add(new ElementRule { Tags = "*", RemoveAttributes = "style class" });
            cleaner.TextRules.Add(new Rule_TextReplace { SearchFor = "pounds", ReplaceWith = "GBP" });
            return cleaner;
        }

        /// <summary>
        /// The cleaner is saved and read back through its file, then run as the program runs it.
        /// </summary>
        internal static string Clean(Cleaner cleaner, string html)
        {
            var fileName = Path.GetTempFileName();
            try
            {
                // Saving and reading back makes the test run against the cleaner read from the
                // file, so a rule that does not round-trip through the file shows up as wrong
                // output.
                Cleaner.ToFile(fileName, cleaner);
                cleaner = Cleaner.FromFile(fileName);
            }
            finally
            {
                // Path.GetTempFileName creates the file, so it is removed in finally even when
                // saving or loading throws.
                File.Delete(fileName);
            }

            var document = new HTMLDocument();
            var builder = new HTMLDocumentBuilder(document);
            new HTMLParser().ProcessSource(new StringReader(html), new HTMLElementCheck(builder), () => true);

            var processor = cleaner.GetProcessor();
            var formatter = new HTMLFormatter();
            // The filter takes its options from the reloaded processor, not from the cleaner
            // passed in, so these options also come through the file.
            var filter = new FilterCleaner(formatter)
            {
                RemoveEmpty = processor.FormattingOptions.RemoveEmpty,
                RemoveComments = processor.FormattingOptions.RemoveComments
            };
            var sourceCleaner = new SourceCleaner(processor, filter);
            var iterator = new HTMLNodeIterator(document);

            using (var writer = new StringWriter())
            {
                // The target is set before OnBegin so that output from the first node on reaches
                // the writer; the writer is read only after OnEnd has run.
                formatter.SetTarget(writer);
                sourceCleaner.OnBegin(iterator);
                iterator.PumpProcessor(sourceCleaner, () => true);
                sourceCleaner.OnEnd(iterator);
                return writer.ToString();
            }
        }

        [Fact]
        public void RulesKeepContentAndDropWhatTheyName()
        {
            var output = Clean(MakeCleaner(false, false), Page);

            Assert.Contains("Hello", output);
            Assert.Contains("<b>world</b>", output);
            Assert.Contains("id=\"first\"", output);
            Assert.Contains("5 GBP", output);
            Assert.DoesNotContain("script", output);
            Assert.DoesNotContain("var a", output);
            Assert.DoesNotContain("font", output);
            Assert.DoesNotContain("span", output);
            Assert.DoesNotContain("style=", output);
            Assert.DoesNotContain("class=", output);
            // With both options off, the comment and the empty paragraph are kept as they are.
            Assert.Contains("<!-- note -->", output);
            Assert.Contains("<p></p>", output);
        }

        [Fact]
        public void RemoveEmptyAndRemoveCommentsDropEmptyElementsAndComments()
        {
            var output = Clean(MakeCleaner(true, true), Page);

            // Only "note" is checked, not the whole comment, so any part of the comment left
            // behind fails the test.
            Assert.DoesNotContain("note", output);
            Assert.DoesNotContain("<p></p>", output);
            Assert.Contains("Hello", output);
            Assert.Contains("5 GBP", output);
        }
    }
}
