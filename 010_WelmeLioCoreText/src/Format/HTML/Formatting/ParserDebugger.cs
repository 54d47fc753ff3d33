/*
 * Passes every callback on to an optional inner processor and first writes one trace line per
 * element to the debug output. Each line holds an optional bracketed name, a marker for open, text
 * or close, the tag id or the text's Structure value, and the parser's tag stack path. OnBegin and
 * OnEnd are forwarded without a trace. One StringBuilder is reused and emptied after each line.
 */
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using System.Text;

namespace WelmeLio.Core.Text.Format.HTML.Formatting
{
	public class ParserDebugger :
		IHTMLProcessor
	{
		private readonly IHTMLProcessor _htmlProcessor;

		/// <summary>
		/// When empty, trace lines get no bracketed prefix.
		/// </summary>
		private string _strName = string.Empty;

		/// <summary>
		/// Shared by all trace calls and reset to zero length after each line, so lines never run
		/// together.
		/// </summary>
		private readonly StringBuilder _sbBuffer = new();

		public ParserDebugger()
		{
			_htmlProcessor = null;
		}

		public ParserDebugger(IHTMLProcessor htmlProcessor)
		{
			_htmlProcessor = htmlProcessor;
		}

		public string Name
		{
			get { return _strName; }
			set { _strName = value; }
		}

		/// <summary>
		/// Null after the parameterless constructor, and then the callbacks only trace.
		/// </summary>
		public IHTMLProcessor Output { get { return _htmlProcessor; } }

		public void OnBegin(IHTMLParser htmlParser)
		{
			if(_htmlProcessor != null)
				_htmlProcessor.OnBegin(htmlParser);
		}

		public void OnEnd(IHTMLParser htmlParser)
		{
			if(_htmlProcessor != null)
				_htmlProcessor.OnEnd(htmlParser);
		}

		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			// The trace is written before forwarding, so the path shows the parser's tag stack as
			// it is when the callback arrives.
			WriteDebug(htmlParser, elementOpen);
			if(_htmlProcessor != null)
				_htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
		}

		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			WriteDebug(htmlParser, elementText);
			if(_htmlProcessor != null)
				_htmlProcessor.OnTextBlock(htmlParser, elementText);
		}

		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			WriteDebug(htmlParser, elementClose);
			if(_htmlProcessor != null)
				_htmlProcessor.OnCloseTag(htmlParser, elementClose);
		}

		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			WriteDebug(htmlParser, elementText);
			if(_htmlProcessor != null)
				_htmlProcessor.OnDirective(htmlParser, elementText);
		}

		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			WriteDebug(htmlParser, elementText);
			if(_htmlProcessor != null)
				_htmlProcessor.OnComment(htmlParser, elementText);
		}

		private void WriteDebug(IHTMLParser htmlParser, HTMLElementOpen elementOpen)
		{
			Debug_AddName();
			_ = _sbBuffer.Append("#OPEN - ");
			_ = _sbBuffer.Append(elementOpen.NameID);
			_ = _sbBuffer.Append(": ");
			_ = _sbBuffer.Append(htmlParser.TagStack.Path);
			System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
			_sbBuffer.Length = 0;
		}

		/// <summary>
		/// Serves text blocks, directives and comments alike; only the Structure value in the line
		/// tells them apart.
		/// </summary>
		private void WriteDebug(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			Debug_AddName();
			_ = _sbBuffer.Append("#TEXT - ");
			_ = _sbBuffer.Append(elementText.Structure);
			_ = _sbBuffer.Append(": ");
			_ = _sbBuffer.Append(htmlParser.TagStack.Path);
			System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
			_sbBuffer.Length = 0;
		}

		private void WriteDebug(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			Debug_AddName();
			_ = _sbBuffer.Append("#CLOSE - ");
			_ = _sbBuffer.Append(elementClose.NameID);
			_ = _sbBuffer.Append(": ");
			_ = _sbBuffer.Append(htmlParser.TagStack.Path);
			System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
			_sbBuffer.Length = 0;
		}

		/// <summary>
		/// Adds "[Name] " ahead of the marker so traces from several debuggers can be told apart.
		/// </summary>
		private void Debug_AddName()
		{
			if(!string.IsNullOrEmpty(_strName)) {
				_ = _sbBuffer.Append("[");
				_ = _sbBuffer.Append(_strName);
				_ = _sbBuffer.Append("] ");
			}
		}
	}
}
