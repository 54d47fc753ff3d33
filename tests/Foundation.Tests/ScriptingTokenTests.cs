/*
 * Edge cases of both token parsers against a source with only a Name property. TokenParserDirect
 * turns doubled braces into one literal brace, leaves a stray close brace and an unclosed token as
 * text, resolves adjacent tokens and ignores a space after the opening brace. The default parser
 * leaves markers without a usable name as text.
 */
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using Xunit;

namespace Foundation.Tests
{
    public class ScriptingTokenTests
    {
        public class Source
        {
            public string Name { get { return "Job1"; } }
        }

        /// <summary>
        /// "{{Name}}" gives the literal "{Name}", not the value; "{Missing}" becomes "?".
        /// </summary>
        [Theory]
        [InlineData("{{Name}}", "{Name}")]
        [InlineData("a}b", "a}b")]
        [InlineData("{Name}{Name}", "Job1Job1")]
        [InlineData("x {Missing} y", "x ? y")]
        [InlineData("open {Name", "open {Name")]
        [InlineData("end {", "end {")]
        [InlineData("{ Name} x", "Job1 x")]
        public void DirectParserHandlesDoubledBracesAdjacentAndUnclosedTokens(string text, string expected)
        {
            var processor = new TokenProcessor(new TokenParserDirect(), new TokenResolverObject(new Source()));

            Assert.Equal(expected, processor.ResolveStringTokens(text, "?"));
        }

        /// <summary>
        /// An empty name or one starting with a digit is not taken as a token, so the marker stays
        /// as written.
        /// </summary>
        [Theory]
        [InlineData("<%%>", "<%%>")]
        [InlineData("<%1x%>", "<%1x%>")]
        public void RegexParserLeavesMarkersWithoutANameAsText(string text, string expected)
        {
            var processor = new TokenProcessor(new TokenResolverObject(new Source()));

            Assert.Equal(expected, processor.ResolveStringTokens(text, "?"));
        }

        [Fact]
        public void PostProcessorAppliesToResolvedValuesOnly()
        {
            var processor = new TokenProcessor(new TokenParserDirect(), new TokenResolverObject(new Source()));
            // PostProcessor runs on each resolved value: "Job1" becomes "JOB1" while the literal
            // "name=" keeps its case.
            processor.PostProcessor = s => s.ToUpper();

            Assert.Equal("name=JOB1", processor.ResolveStringTokens("name={Name}", "?"));
            // ExtractStringTokens returns token names in order of appearance, untouched by
            // PostProcessor and including "Other", which the source lacks.
            Assert.Equal(new[] { "Name", "Other" }, processor.ExtractStringTokens("a {Name} b {Other}"));
        }
    }
}
