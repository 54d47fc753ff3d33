/*
 * Tests for the JSON round trip of common member types, the HTML entity decoder, and a few edge
 * cases: decoding into an ArrayList, the days of a TimeSpan, cloning into a struct, and the null
 * accessor. Each test works on its own objects.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using Xunit;

namespace Foundation.Tests
{
    public class SerialisationTests
    {
        public enum Mode { Off, Full }

        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        public class Job
        {
            public string Title { get; set; }
            public int Retries { get; set; }
            public decimal Rate { get; set; }
            public bool Enabled { get; set; }
            public Mode Mode { get; set; }
            public Item Main { get; set; }
            public List<string> Tags { get; set; }
        }

        [Fact]
        public void JsonEncodeDecodeRoundTripKeepsValues()
        {
            var job = new Job
            {
                Title = "Say \"hi\"\n",
                Retries = -3,
                Rate = 1.25m,
                Enabled = true,
                Mode = Mode.Full,
                Main = new Item { Name = "a", Count = 7 },
                Tags = new List<string> { "x", "y" },
            };

            string json = JSON.Encode(job);
            Job back = JSON.Decode<Job>(json);

            Assert.Equal(job.Title, back.Title);
            Assert.Equal(-3, back.Retries);
            Assert.Equal(1.25m, back.Rate);
            Assert.True(back.Enabled);
            Assert.Equal(Mode.Full, back.Mode);
            Assert.Equal(7, back.Main.Count);
            Assert.Equal(new[] { "x", "y" }, back.Tags);
        }

        [Fact]
        public void HtmlDecodeResolvesNamedAndNumericEntities()
        {
            // &amp;, &lt; and &gt; are named entities, &#65; is the numeric form of "A", and
            // &nbsp; becomes U+00A0.
            Assert.Equal("a & b <c> A\u00A0", HTMLText.HtmlDecode("a &amp; b &lt;c&gt; &#65;&nbsp;"));
        }

        [Fact]
        public void HtmlDecodeKeepsABareAmpersandAndTheTextAfterIt()
        {
            // Ampersands that do not start an entity stay as written, and so does the text after
            // them.
            Assert.Equal("Smith & Jones, AT&T", HTMLText.HtmlDecode("Smith & Jones, AT&T"));
        }

        [Fact]
        public void HtmlDecodeTurnsANumericEntityAboveFFFFIntoASurrogatePair()
        {
            // 128512 is 0x1F600, above 0xFFFF, so UTF-16 needs two chars for it: a surrogate pair.
            Assert.Equal("smile \U0001F600", HTMLText.HtmlDecode("smile &#128512;"));
        }

        public class Bag
        {
            public System.Collections.ArrayList Items { get; set; }
        }

        [Fact]
        public void JsonDecodeFillsAMemberDeclaredAsArrayList()
        {
            // A JSON array is decoded into a non-generic ArrayList that holds the strings.
            Bag back = JSON.Decode<Bag>("{\"Items\":[\"a\",\"b\"]}");

            Assert.Equal(new object[] { "a", "b" }, back.Items.ToArray());
        }

        public class Timing
        {
            public System.TimeSpan Span { get; set; }
        }

        [Fact]
        public void JsonRoundTripKeepsTheDaysOfATimeSpan()
        {
            // 1 day, 2:03:04. The day part must survive the round trip and not be dropped.
            var timing = new Timing { Span = new System.TimeSpan(1, 2, 3, 4) };

            Timing back = JSON.Decode<Timing>(JSON.Encode(timing));

            Assert.Equal(timing.Span, back.Span);
        }

        public struct Slot
        {
            public Item Main { get; set; }
        }

        [Fact]
        public void CloneIntoAStructKeepsItsNestedObject()
        {
            var job = new Job { Main = new Item { Name = "a", Count = 7 } };

            // Job and Slot share only the member Main. Slot is a struct, so the copied Main must
            // end up in the struct value that is returned.
            Slot slot = WelmeLio.Core.Text.Serialisation.Macro.AutoMapper.CloneObject<Slot>(job);

            Assert.Equal(7, slot.Main.Count);
        }

        [Fact]
        public void NullAccessorSetValueGivesBackTheTarget()
        {
            var item = new Item { Name = "a" };
            // The null accessor for int ignores the value and returns the object it was given.
            Assert.Same(item, JSON.AccessorCache.CreateNullAccessor(typeof(int)).SetValue(item, 1));
        }
    }
}
