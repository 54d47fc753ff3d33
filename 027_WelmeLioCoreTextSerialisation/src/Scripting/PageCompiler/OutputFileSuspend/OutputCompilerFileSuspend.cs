/*
 * Combines file-backed, suspendable blocks into one output file in block ID order. Each block
 * writes its own part file, and OutputClose and OutputOpen release or reacquire all part-file
 * writers at once. On a successful Finalise the parts are copied in order into the output file,
 * overwriting it. The part files are then deleted whether or not the run succeeded.
 */
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler.OutputFileSuspend
{
	/// <summary>
	/// This implementatoin will write to individual parts since it is unkown how long the writing of each block will take
	/// then compile to the final alpha order.
	/// </summary>
	public class OutputCompilerFileSuspend : OutputCompiler<OutputBlockFileSuspend>
	{
		/// <summary>
		/// Buffer length in chars used when copying part files into the output.
		/// </summary>
		public const int	 BUFFER_SIZE      = 32768;
		private readonly string  _outputFileName  = null;
		private readonly Encoding _encText         = null;

		public OutputCompilerFileSuspend(string outputFileName)
			: this(outputFileName, Encoding.UTF8)
		{
		}

		public OutputCompilerFileSuspend(string outputFileName, Encoding encText)
		{
			_outputFileName  = outputFileName;
			_encText         = encText;
		}

		// Properties
		public string FileName
		{
			get { return _outputFileName; }
		}

		public Encoding TextEncoding
		{
			get { return _encText; }
		}

		public override void Initialise()
		{
			// Deletes the part files of the previous run before the base clears the block list.
			foreach (var block in Blocks())
			{
				block.Initialise();
			}
			
			base.Initialise();
		}
		
		public void OutputOpen()
		{
			foreach (var block in Blocks())
			{
				block.OutputOpen();
			}
		}
		
		public void OutputClose()
		{
			foreach (var block in Blocks())
			{
				block.OutputClose();
			}
		}

		public override void Finalise (bool bSuccessful)
		{
			if (bSuccessful)
			{
				// The false argument overwrites any existing output file instead of appending.
				using (var writerOut = new StreamWriter(_outputFileName, false, _encText))
				{
					foreach (var block in Blocks())
					{
						block.CompileTo(writerOut);
					}
				}
			}
			
			foreach (var block in Blocks())
			{
				block.Finalise();
			}
			
			base.Finalise(bSuccessful);
		}
		
		protected override OutputBlockFileSuspend CreateBlock(int blockID)
		{
			return new OutputBlockFileSuspend(this, blockID);
		}
	}
}
