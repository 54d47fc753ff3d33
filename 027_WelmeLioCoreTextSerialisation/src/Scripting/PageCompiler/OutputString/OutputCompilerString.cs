/*
 * Collects in-memory blocks and, on Finalise, concatenates their buffers in creation order into
 * Result, which holds until the next Initialise.
 */
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler.OutputString
{
	public class OutputCompilerString : OutputCompiler<OutputBlockString>
	{
		private readonly StringBuilder _sbCompiled = new StringBuilder();

		public OutputCompilerString()
		{
		}

		public string Result
		{
			get { return _sbCompiled.ToString(); }
		}

		public override void Initialise()
		{
			_sbCompiled.Length = 0;
			base.Initialise();
		}

		public override void Finalise(bool bSuccessful)
		{
			foreach (var block in Blocks())
			{
				// Appends even when bSuccessful is false, so Result holds the partial output of a
				// failed run.
				_sbCompiled.Append(block.TextBuffer);
			}
			
			base.Finalise(bSuccessful);
		}

		protected override OutputBlockString CreateBlock(int blockID)
		{
			return new OutputBlockString(blockID);
		}
	}
}
