/*
 * Works like the file-backed block, but opens its part file only when needed, so writers can be
 * closed between writes and reopened in append mode. Flush opens the writer on demand and appends
 * the buffered text, and OutputClose releases the file. CompileTo closes the file and copies its
 * contents into the combined output, and Finalise deletes the part file.
 */
using System.IO;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler.OutputFileSuspend
{
	public class OutputBlockFileSuspend : OutputBlock
	{
		private readonly OutputCompilerFileSuspend   _outputCompiler         = null;
		private readonly string                      _outputFileName           = null;
		private          StreamWriter                _writerBlock        = null;

		public OutputBlockFileSuspend(OutputCompilerFileSuspend outputCompiler, int intBlockID)
			: base(intBlockID)
		{
			_outputCompiler   = outputCompiler;
			
			_outputFileName   = string.Format("{0}.part{1}", _outputCompiler.FileName, BlockID);
		}

		// Overrides
		public override void Flush ()
		{
			OutputOpen();
			_writerBlock.Write(this.TextBuffer.ToString());
			// keep stream open & keep streamWriter open to save on buffer creation time
			
			base.Flush();
		}
		
		internal void Initialise()
		{
			OutputClose();
			
			// Removes any part file left by an earlier run so that an append-mode writer does not
			// add to stale text.
			if (File.Exists(_outputFileName))
			{
				File.Delete(_outputFileName);
			}
		}
		
		internal void OutputOpen()
		{
			if (_writerBlock != null)
				return;

			// Append mode keeps text written before an OutputClose; a missing file is created.
			_writerBlock       = new StreamWriter(_outputFileName, true, _outputCompiler.TextEncoding);
		}
		
		internal void OutputClose ()
		{
			if (_writerBlock == null)
				return;
			
			_writerBlock.Dispose();
			_writerBlock      = null;
		}
		
		internal void CompileTo(StreamWriter streamWriter)
		{
			char[] buffer     = new char[OutputCompilerFileSuspend.BUFFER_SIZE];
			int    intRead    = 0;

			// close the output stream.
			OutputClose();

			// OutputClose has just run, so text buffered in the writer is already on disk when the
			// file is read back.
			using (var reader = new StreamReader(_outputFileName, _outputCompiler.TextEncoding, false, OutputCompilerFileSuspend.BUFFER_SIZE))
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
			// File.Delete does nothing when the file is already gone, e.g. for a block that was
			// never flushed.
			File.Delete(_outputFileName);
		}
	}
}
