/*
 * Checks separate parts of the text library through their public calls: rule sets, a
 * delimited-text reader, encoding detection, a file monitor, an in-memory log, untyped JSON, regex
 * replacement, object cloning and validation. Only the monitor test touches disk, in a temp file
 * deleted in the finally block.
 */
using System.IO;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.Text.RuleEngine;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.TabularParser;
using WelmeLio.Core.Text.TabularParser.Details;
using WelmeLio.Core.Text.TabularParser.Direct;
using Xunit;

namespace Text.Tests
{
	public class TextTests
	{
		[Fact]
		public void RuleSet_AppliedToString_RunsRulesInOrder()
		{
			var ruleSet = new RuleSet();
			ruleSet.Rules.Add(new Rule_TextReplace { SearchFor = "cat", ReplaceWith = "dog" });
			ruleSet.Rules.Add(new Rule_ChangeCase { NewCase = Rule_ChangeCase.CaseChange.Upper });

			var context = new ProcessorContext();
			string text = "the cat sat";
			// Each rule's processor takes the previous output, so the rules apply in list order.
			foreach (Rule_Base rule in ruleSet.Rules)
				text = rule.GetProcessor().ProcessString(context, text);

			Assert.Equal("THE DOG SAT", text);
			Assert.Equal(2, ruleSet.ChangeCount);
		}

		[Fact]
		public void TextDataReader_ReadsDelimitedTextWithHeader()
		{
			// The first cell is quoted because it holds the delimiter, and the text ends with a
			// line break after the last row.
			string csv = "Name,City\r\n\"Smith, J\",Leeds\r\nJones,\"York\"\r\n";
			var parser = new CellParserSeparatorWrapped(DelimeterSet.CreateCSV());
			using (var reader = new TextDataReader(new StringReader(csv), parser, true))
			{
				Assert.Equal(2, reader.Headers.Count);
				Assert.Equal("City", reader.Headers[1].Name);

				Assert.True(reader.Read());
				Assert.Equal("Smith, J", reader[0]);
				Assert.Equal("Leeds", reader[1]);

				Assert.True(reader.Read());
				Assert.Equal("Jones", reader[0]);
				Assert.Equal("York", reader[1]);

				Assert.False(reader.Read());
				// That last line break leaves an empty trailing line, which is reported here
				// rather than returned as a row.
				Assert.True(reader.HadTrailingLine);
			}
		}

		[Fact]
		public void TextFileEncoding_SampleEndingOnAMultiByteCharacterIsUtf8()
		{
			// é takes two bytes in UTF-8, so the sample ends on a multi-byte character; detection
			// must still pick UTF-8 without BOM over the ASCII default.
			byte[] sample = System.Text.Encoding.UTF8.GetBytes("caf\u00e9");

			Assert.Equal(WelmeLio.Core.Text.TextFile.TextFileEncoding.EncodingSupported.UTF8_NOBOM,
				WelmeLio.Core.Text.TextFile.TextFileEncoding.DetectBufferEncoding(sample, WelmeLio.Core.Text.TextFile.TextFileEncoding.EncodingSupported.ASCII));
		}

		[Fact]
		public void TextFileMonitor_DisposeWhileWatchingAFileReturns()
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, "one\r\ntwo\r\n");
				var monitor = new WelmeLio.Core.Text.TextFile.TextFileMonitor();
				Assert.True(monitor.Start(path));
				// Polls up to 100 times at 50 ms, about five seconds in all.
				for (int i = 0; i < 100 && monitor.Count < 2; i++)
					System.Threading.Thread.Sleep(50);
				Assert.Equal(2, monitor.Count);

				// Dispose runs on a worker task, so a hang fails the test after ten seconds
				// instead of blocking the run.
				Assert.True(System.Threading.Tasks.Task.Run(() => monitor.Dispose()).Wait(10000));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void LogMemory_OneLineAddedCountsOne()
		{
			var log = new WelmeLio.Core.Text.TextFile.LogMemory();
			int lines = -1;
			log.Changed += (sender, change) => lines = change.NumberLines;
			log.WriteLine("one");

			Assert.Equal(1, lines);
		}

		[Fact]
		public void Json_UntypedDecodeKeepsABareWordAsText()
		{
			Assert.Equal("auto", WelmeLio.Core.Text.SerialObject.SerialJSON.JSON.Decode("auto"));
			// An unquoted word comes back as the string itself, while false still decodes to a
			// boolean.
			Assert.Equal(false, WelmeLio.Core.Text.SerialObject.SerialJSON.JSON.Decode("false"));
		}

		[Fact]
		public void TextSearch_RegExReplaceWithABadEscapeIsAnExpressionError()
		{
			var search = new TextSearch { SearchMeathod = TextSearch.Meathod.RegEx };
			Assert.Throws<TextSearch.FindExpressionException>(() => search.GetReplaceWithExp(@"C:\path"));
		}

		public class Part
		{
			public int Count { get; set; }
		}

		public class Holder
		{
			public Part Main { get; set; }
		}

		public struct Slot
		{
			public Part Main { get; set; }
		}

		[Fact]
		public void AutoMapper_CloneIntoAStructKeepsItsNestedObject()
		{
			var holder = new Holder { Main = new Part { Count = 7 } };

			Slot slot = WelmeLio.Core.Text.SerialObject.Macro.AutoMapper.CloneObject<Slot>(holder);

			Assert.Equal(7, slot.Main.Count);
		}

		[Fact]
		public void ObjectValidator_ChecksAPublicProperty()
		{
			var validator = new WelmeLio.Core.Text.Validation.ObjectValidator<Holder>();
			validator.Rules.AddField("Main", new WelmeLio.Core.Text.Validation.GenericValidators.NotNullValidator());

			// A new Holder has a null Main, so the one not-null rule fails and Validate returns 1.
			Assert.Equal(1, validator.Validate(new Holder()));
		}
	}
}
