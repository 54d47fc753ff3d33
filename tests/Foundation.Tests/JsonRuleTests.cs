/*
 * Tests for the JSON encoder and decoder. A member typed as an abstract base keeps its derived
 * type through a "$type" entry. Nulls, flags, nested lists, dictionaries and string escapes must
 * round trip, and JSON written by other tools must decode. Holder is the shape shared by these
 * tests, and each test fills only the members it checks.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.JSON;
using Xunit;

namespace Foundation.Tests
{
    public class JsonRuleTests
    {
        /// <summary>
        /// A flags enum, so that combined values such as Head|Foot (1|4 = 5) can be tested.
        /// </summary>
        [Flags]
        public enum Parts { None = 0, Head = 1, Body = 2, Foot = 4 }

        /// <summary>
        /// Abstract, so the decoder cannot create a Rule_Base itself and must rebuild the derived
        /// type recorded in the JSON.
        /// </summary>
        public abstract class Rule_Base
        {
            public string Name { get; set; }
        }

        public class Rule_Csv : Rule_Base
        {
            public char Separator { get; set; }
        }

        public class Rule_Fixed : Rule_Base
        {
            public List<int> Widths { get; set; }
        }

        public class Holder
        {
            public string Note { get; set; }
            public Parts Parts { get; set; }
            public Rule_Base Main { get; set; }
            public List<Rule_Base> Rules { get; set; }
            public List<List<int>> Grid { get; set; }
            public Dictionary<string, int> Counts { get; set; }
        }

        [Fact]
        public void BaseTypedMembersAndListsKeepTheirDerivedTypes()
        {
            var holder = new Holder
            {
                Main = new Rule_Csv { Name = "main", Separator = ';' },
                Rules = new List<Rule_Base> { new Rule_Fixed { Name = "f", Widths = new List<int> { 3, 5 } }, new Rule_Csv { Name = "c", Separator = '\t' } },
            };

            string json = JSON.Encode(holder);
            // The encoder is expected to record the derived types under a "$type" key.
            Assert.Contains("\"$type\"", json);
            Holder back = JSON.Decode<Holder>(json);

            Assert.Equal(';', Assert.IsType<Rule_Csv>(back.Main).Separator);
            Assert.Equal(2, back.Rules.Count);
            // The Widths list, which only the derived type has, comes back, and so does the Name
            // it gets from the base.
            Assert.Equal(new[] { 3, 5 }, Assert.IsType<Rule_Fixed>(back.Rules[0]).Widths);
            Assert.Equal("f", back.Rules[0].Name);
            Assert.Equal('\t', Assert.IsType<Rule_Csv>(back.Rules[1]).Separator);
        }

        [Fact]
        public void NullsFlagsNestedListsAndDictionariesRoundTrip()
        {
            var holder = new Holder
            {
                Note = null,
                Parts = Parts.Head | Parts.Foot,
                Grid = new List<List<int>> { new List<int> { 1, 2 }, new List<int>(), new List<int> { 3 } },
                Counts = new Dictionary<string, int> { { "a", 1 }, { "b c", 2 } },
            };

            Holder back = JSON.Decode<Holder>(JSON.Encode(holder));

            Assert.Null(back.Note);
            // Main was never set, so it must decode as null and not as an empty object.
            Assert.Null(back.Main);
            Assert.Equal(Parts.Head | Parts.Foot, back.Parts);
            Assert.Equal(3, back.Grid.Count);
            Assert.Equal(new[] { 1, 2 }, back.Grid[0]);
            Assert.Empty(back.Grid[1]);
            Assert.Equal(new[] { 3 }, back.Grid[2]);
            Assert.Equal(2, back.Counts["b c"]);
            Assert.Equal(1, back.Counts["a"]);
        }

        [Theory]
        [InlineData("back\\slash")]
        [InlineData("tab\there")]
        [InlineData("quote \" and 'single'")]
        [InlineData("slash / and \u0001 control")]
        [InlineData("caf\u00e9 \u20ac")]
        [InlineData("")]
        public void StringEscapesRoundTrip(string text)
        {
            var holder = new Holder { Note = text };

            Assert.Equal(text, JSON.Decode<Holder>(JSON.Encode(holder)).Note);
        }

        [Fact]
        public void DecodeReadsEscapesWrittenByOtherTools()
        {
            Holder back = JSON.Decode<Holder>("{ \"Note\" : \"a\\/b\\u00e9\\n\\\"c\\\"\", \"Parts\" : \"Body\" }");

            Assert.Equal("a/b\u00e9\n\"c\"", back.Note);
            Assert.Equal(Parts.Body, back.Parts);
        }

        [Fact]
        public void ExplicitNullDecodesAsNull()
        {
            // An explicit null gives null, while an empty array gives an empty list and not null.
            Holder back = JSON.Decode<Holder>("{\"Note\":null,\"Main\":null,\"Rules\":[]}");

            Assert.Null(back.Note);
            Assert.Null(back.Main);
            Assert.Empty(back.Rules);
        }

        [Fact]
        public void UntypedDecodeKeepsABareWordAsText()
        {
            // With no target type, a bare word comes back as the text "auto", but false comes back
            // as a boolean.
            Assert.Equal("auto", JSON.Decode("auto"));
            Assert.Equal(false, JSON.Decode("false"));
        }
    }
}
