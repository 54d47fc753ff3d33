namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Formating
{
	using System.Text;

	using Markup.HTML.Elements;
	using Markup.HTML.Interface;

	/// <summary>
	/// An interpreter for HTML data blocks
	/// </summary>
	public class ParserDebugger : IHTMLProcessor
	{
		/// <summary>
		/// May be null; every callback then only logs and forwards nothing.
		/// </summary>
		readonly IHTMLProcessor _htmlProcessor;
		readonly StringBuilder _sbBuffer = new StringBuilder();

		private string _strName = string.Empty;

		/// <summary>
		/// Initialised a new instance of the ParserDebugger class
		/// </summary>
		public ParserDebugger()
		{
			_htmlProcessor = null;
		}

		/// <summary>
		/// Initialised a new instance of the ParserDebugger class
		/// </summary>
		/// <param name="htmlProcessor">IHTMLProcessable to invoke on data block calls</param>
		public ParserDebugger(IHTMLProcessor htmlProcessor)
		{
			_htmlProcessor = htmlProcessor;
		}

		#region Public Properties
		/// <summary>
		/// The name of this debugger instance, which will be attached to logs
		/// </summary>
		public string Name
		{
			get { return _strName; }
			set { _strName = value; }
		}

		/// <summary>
		/// Get's the associated IHTMLProcessor
		/// </summary>
		public IHTMLProcessor Output
		{
			get { return _htmlProcessor; }
		}
		#endregion

		#region IHTMLProcessor Members

		/// <summary>
		/// Called to initialise this class instance
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		public void OnBegin(IHTMLParser htmlParser)
		{
			if (_htmlProcessor != null) _htmlProcessor.OnBegin(htmlParser);
		}

		/// <summary>
		/// Called when a opening or single item tag has been extracted
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		/// <param name="elementOpen">Data block element</param>
		/// <param name="bSingle">Whether this is a single tag, consisting of just one element</param>
		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			WriteDebug(htmlParser, elementOpen);
			if (_htmlProcessor != null) _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
		}

		/// <summary>
		/// Called when a text block has been extracted
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		/// <param name="elementText">Data block element</param>
		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			WriteDebug(htmlParser, elementText);
			if (_htmlProcessor != null) _htmlProcessor.OnTextBlock(htmlParser, elementText);
		}

		/// <summary>
		/// Called when a closing or single item tag has been extracted
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		/// <param name="elementClose">Data block element</param>
		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			WriteDebug(htmlParser, elementClose);
			if (_htmlProcessor != null) _htmlProcessor.OnCloseTag(htmlParser, elementClose);
		}

		/// <summary>
		/// Called when a directive element has been extracted
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		/// <param name="elementText">Unstructured data element</param>
		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			WriteDebug(htmlParser, elementText);
			if (_htmlProcessor != null) _htmlProcessor.OnDirective(htmlParser, elementText);
		}

		/// <summary>
		/// Called when a comment element has been extracted
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		/// <param name="elementText">Unstructured data element</param>
		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			WriteDebug(htmlParser, elementText);
			if (_htmlProcessor != null) _htmlProcessor.OnComment(htmlParser, elementText);
		}

		/// <summary>
		/// Called when the parser source has ended 
		/// </summary>
		/// <param name="htmlParser">An IHTMLParser that provides access to parser properties and data</param>
		public void OnEnd(IHTMLParser htmlParser)
		{
			// OnBegin and OnEnd are forwarded without a log entry, unlike the element callbacks.
			if (_htmlProcessor != null) _htmlProcessor.OnEnd(htmlParser);
		}
		#endregion
		#region Private Methods
		private void WriteDebug(IHTMLParser htmlParser, HTMLElementOpen elementOpen)
		{
			Debug_AddName();
			_sbBuffer.Append("#OPEN - ");
			_sbBuffer.Append(elementOpen.NameID);
			_sbBuffer.Append(": ");
			_sbBuffer.Append(htmlParser.TagStack.Path);
			// The buffer is written out and then cleared, so each call starts empty.
			System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
			_sbBuffer.Length = 0;
		}

		private void WriteDebug(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			Debug_AddName();
			_sbBuffer.Append("#TEXT - ");
			_sbBuffer.Append(elementText.Structure);
			_sbBuffer.Append(": ");
			_sbBuffer.Append(htmlParser.TagStack.Path);
			System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
			_sbBuffer.Length = 0;
		}

		private void WriteDebug(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			Debug_AddName();
			_sbBuffer.Append("#CLOSE - ");
			_sbBuffer.Append(elementClose.NameID);
			_sbBuffer.Append(": ");
			_sbBuffer.Append(htmlParser.TagStack.Path);
			System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
			_sbBuffer.Length = 0;
		}

		private void Debug_AddName()
		{
			if (!string.IsNullOrEmpty(_strName))
			{
				_sbBuffer.Append("[");
				_sbBuffer.Append(_strName);
				_sbBuffer.Append("] ");
			}
		}
		#endregion
	}
}
