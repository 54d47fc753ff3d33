/*
 * Buffers the text rendered for one block, identified by its creation index; subclasses override
 * Flush to move the buffered text elsewhere before the base clears the buffer.
 */
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageCompiler
{
	public class OutputBlock
	{
		private readonly int           _intBlockID   = 0;
		private readonly StringBuilder _textBuffer   = new StringBuilder();

		public OutputBlock(int intBlockID)
		{
			_intBlockID          = intBlockID;
		}

		public int BlockID
		{
			get { return _intBlockID; }
		}

		public StringBuilder TextBuffer
		{
			get { return _textBuffer; }
		}

		public virtual void Flush()
		{
			_textBuffer.Length   = 0;
		}
	}
}
