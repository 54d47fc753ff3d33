/*
 * Keeps rendered text in memory: Flush does nothing, so the buffer is never cleared and holds the
 * block's whole output.
 */
namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler.OutputString
{
	public class OutputBlockString : OutputBlock
	{
		public OutputBlockString(int intBlockID)
			: base(intBlockID)
		{
		}

		public override void Flush()
		{
		}
	}
}
