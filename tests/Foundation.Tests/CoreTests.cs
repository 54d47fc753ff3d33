/*
 * Tests for assorted core helpers: the undo stack's storage marker, the HTML tokenizer, validation
 * on a property set with a changed callback, enum lookup over aliased values, and equality and
 * hashing of measurements. Each test builds its own objects, and no state is shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.ActionUndoStructure;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Measurement.Heat;
using WelmeLio.Core.Measurement.Heat.Units;
using WelmeLio.Core.Shared;
using WelmeLio.Core.WEB.Parser;
using Xunit;

namespace Foundation.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Undo and Redo do nothing. Only the step's place on the stack matters.
        /// </summary>
        private class Step : IActionUndo
        {
            public void Undo() { }
            public void Redo() { }
        }

        [Fact]
        public void UndoListLeavesTheSavedStateOnceItsActionsAreReplaced()
        {
            var stack = new ActionUndoBroker().UndoStack;
            stack.Push(new Step());
            stack.Push(new Step());
            stack.SetStorageMarker();
            // The marker is set after two pushes. The undo goes back one step, and the new push
            // replaces the undone step. The marked state can no longer be reached, so
            // AtStorageMarker is false.
            stack.Undo();
            stack.Push(new Step());
            Assert.False(stack.AtStorageMarker());
        }

        [Fact]
        public void ParseHtmlYieldsTextAfterTheLastTagAndToleratesATrailingBracket()
        {
            // Only the Text tokens are kept: "a" from inside the tags and "tail" after the last
            // tag.
            var texts = new ParseHTML().ProcessPage("<p>a</p>tail").Where(t => t.Type == ParseHTML.TagType.Text).Select(t => t.TagText).ToList();
            Assert.Equal(new[] { "a", "tail" }, texts);
            // A stray "<" at the end must still give three tokens and must not throw.
            Assert.Equal(3, new ParseHTML().ProcessPage("<b>x<").Count());
        }

        private class Person : NotificationObjectValidate
        {
            private string _name = "";
            /// <summary>
            /// The indexer person["Name"] reads this validator: "required" while the name is empty,
            /// null otherwise.
            /// </summary>
            public Person() { SetValidator<string>("Name", () => _name.Length == 0 ? "required" : null); }
            /// <summary>
            /// The setter passes a changed callback. The test checks that validation is still run
            /// again after the value changes.
            /// </summary>
            public string Name { set { SetAndNotifyChanged(ref _name, value, "Name", (name, v) => { }); } }
        }

        [Fact]
        public void ValidationFollowsAValueSetWithAChangedCallback()
        {
            var person = new Person();
            Assert.Equal("required", person["Name"]);
            person.Name = "Ann";
            Assert.Null(person["Name"]);
        }

        /// <summary>
        /// Red and Crimson share the value 1, so the lookup must cope with two names for one value.
        /// </summary>
        private enum Shade { Red = 1, Crimson = 1, Blue = 2 }

        [Fact]
        public void EnumLookupTakesAnEnumWithSharedValues()
        {
            var lookup = new EnumLookup<Shade>(Shade.Red);
            // The lowercase "blue" still parses to Blue.
            Assert.Equal(Shade.Blue, lookup.Parse("blue"));
        }

        [Fact]
        public void MeasurementsCompareWithOtherObjectsAndNull()
        {
            var temperature = new Temperature<Celsius>(20);
            // Comparing with a string returns false and does not throw. Comparing with null using
            // == and != also works.
            Assert.False(temperature.Equals("20"));
            Assert.False(temperature == null);
            Assert.True(temperature != null);
            Assert.False(new Length<WelmeLio.Core.Measurement.Distance.Units.Metric.Meter>(2).Equals("2"));
            Assert.True(LengthHelper.FromUnits(2, "cm").EqualsUnit(LengthHelper.FromUnits(2, "cm")));
        }

        [Fact]
        public void EqualMeasurementsShareAHashSetEntry()
        {
            // 2 m and 200 cm are equal and must give the same hash, so the set keeps one entry for
            // all three.
            Assert.Single(new HashSet<object> { LengthHelper.FromUnits(2, "m"), LengthHelper.FromUnits(200, "cm"), LengthHelper.FromUnits(2, "m") });
            Assert.Single(new HashSet<object> { new Temperature<Celsius>(20), new Temperature<Celsius>(20) });
        }
    }
}
