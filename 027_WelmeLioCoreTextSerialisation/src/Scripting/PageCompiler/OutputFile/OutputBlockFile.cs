/*
 * Spools one block's text to a temporary part file beside the output file and later copies it into
 * the combined output. Flush appends the buffered text to the part file and keeps the writer open.
 * CompileTo closes the writer, rewinds the stream and streams the part into the given writer.
 * Finalise closes the stream, which deletes the part file.
 */
using System.IO;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler.OutputFile
{
	public class OutputBlockFile : OutputBlock
	{
		private readonly OutputCompilerFile _outputCompiler      = null;
		private          Stream             _streamBlock         = null;
		private          StreamWriter       _writerBlock         = null;

		public OutputBlockFile(OutputCompilerFile outputCompiler, int intBlockID)
			: base(intBlockID)
		{
			_outputCompiler = outputCompiler;

			// E.g. output "report.txt" and block 2 give "report.txt.part2".
			var strBlockFile = string.Format("{0}.part{1}", _outputCompiler.FileName, BlockID);
			// DeleteOnClose removes the part file when the stream closes; FileShare.None keeps it
			// exclusive while open.
			_streamBlock     = new FileStream(strBlockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, OutputCompilerFile.BUFFER_SIZE, FileOptions.DeleteOnClose);
			// leaveOpen is true so CompileTo can close this writer without closing the stream it
			// must read back; the writer buffer is 32768 / 32 = 1024.
			_writerBlock     = new StreamWriter(_streamBlock, _outputCompiler.TextEncoding, OutputCompilerFile.BUFFER_SIZE / 32, true);
		}

		// Overrides
		public override void Flush ()
		{
			_writerBlock.Write(this.TextBuffer.ToString());
			// keep stream open & keep streamWriter open to save on buffer creation time
			
			base.Flush();
		}

		internal void CompileTo(StreamWriter streamWriter)
		{
			char[] buffer     = new char[OutputCompilerFile.BUFFER_SIZE];
			int    intRead    = 0;

			// close the output stream.
			_writerBlock.Close();
			_writerBlock      = null;

			// The writer left the position at the end of the data, so the stream is rewound before
			// reading.
			_streamBlock.Seek(0, SeekOrigin.Begin);
			using (var reader = new StreamReader(_streamBlock, _outputCompiler.TextEncoding, false, OutputCompilerFile.BUFFER_SIZE))
			{
				intRead = reader.ReadBlock(buffer, 0, buffer.Length);
				while (intRead > 0)
				{
					streamWriter.Write(buffer, 0, intRead);

					intRead = reader.ReadBlock(buffer, 0, buffer.Length);
				}
			}
		}
		
		internal void Finalise()
		{
			if (_streamBlock == null)
			{
				return;
			}
			
			_streamBlock.Close();
			_streamBlock      = null;
		}
	}
}
