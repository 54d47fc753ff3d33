using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler.OutputFile
{
	/// <summary>
	/// This implementatoin will write to individual parts since it is unkown how long the writing of each block will take
	/// then compile to the final alpha order.
	/// </summary>
	public class OutputCompilerFile : OutputCompiler<OutputBlockFile>
	{
		/// <summary>
		/// Size of the read buffer in chars and of the file stream buffer in bytes. Block writers
		/// use one thirty-second of it, which is 1024.
		/// </summary>
		public const int	 BUFFER_SIZE      = 32768;
		private readonly string  _outputFileName  = null;
		private readonly Encoding _encText         = null;

		public OutputCompilerFile(string outputFileName)
			: this(outputFileName, Encoding.UTF8)
		{
		}

		public OutputCompilerFile(string outputFileName, Encoding encText)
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
			// Closing the part streams here deletes the files of the previous run before the list
			// is cleared.
			foreach (var block in Blocks())
			{
				block.Finalise();
			}
			base.Initialise();
		}

		public override void Finalise(bool bSuccessful)
		{
			if (bSuccessful)
			{
				// The output file is written only on success. Parts are joined in block ID order,
				// and the part files are removed either way.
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

		protected override OutputBlockFile CreateBlock(int blockID)
		{
			return new OutputBlockFile(this, blockID);
		}
	}
}
