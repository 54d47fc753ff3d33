/*
 * Tests that TokenProcessor fills tokens from an object's properties through TokenResolverObject,
 * following dotted paths and using the text it is given for tokens that do not resolve. The
 * one-argument constructor reads "<%Name%>" markers; passing TokenParserDirect switches to
 * "{Name}".
 */
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using Xunit;

namespace Foundation.Tests
{
    public class ScriptingTests
    {
        public class Inner { public int Count { get { return 3; } } }

        public class Source
        {
            public string Name { get { return "Job1"; } }
            public Inner Inner { get { return new Inner(); } }
        }

        [Fact]
        public void TokenProcessorResolvesObjectTokensAndNullText()
        {
            var processor = new TokenProcessor(new TokenResolverObject(new Source()));

            // "Inner.Count" walks Inner and then Count to give 3; "Missing" resolves to nothing
            // and becomes "?".
            Assert.Equal("Job1 has 3 (?)", processor.ResolveStringTokens("<%Name%> has <%Inner.Count%> (<%Missing%>)", "?"));
        }

        [Fact]
        public void DirectParserResolvesBraceTokens()
        {
            var processor = new TokenProcessor(new TokenParserDirect(), new TokenResolverObject(new Source()));

            Assert.Equal("out/Job1.txt", processor.ResolveStringTokens("out/{Name}.txt", string.Empty));
        }
    }
}
