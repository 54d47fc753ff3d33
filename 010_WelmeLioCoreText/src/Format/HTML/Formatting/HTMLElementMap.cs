/*
 * Sits in front of a formatter and records, for each parsed element that has a known source
 * position, the span of output characters that element produced. OnBegin fetches a per-element
 * position lookup from the parser's metadata and clears the shared mapping collection. Each
 * element callback reads the formatter's OutputPosition, forwards the element, reads it again and
 * stores the source position with both offsets. While no lookup is held (before OnBegin, after
 * OnEnd, or when the metadata lacks it), the element callbacks return at once.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Format.Shared.Collections;
using IHTMLFormatter = WelmeLio.Core.WEB.Markup.HTML.Interface.IHTMLFormater;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
	public class HTMLElementMap :
		IHTMLProcessor
	{
		/// <summary>
		/// Wrapped formatter; its OutputPosition is read just before and just after each forwarded
		/// element.
		/// </summary>
		private readonly IHTMLFormatter _htmlFormater;

		/// <summary>
		/// Supplied by the caller and handed back through PositionMap, so whoever builds this map
		/// reads the results from the same object; it is emptied at every OnBegin.
		/// </summary>
		private readonly TextPositionMapCollection _positionMappings;

		/// <summary>
		/// Per-element source position lookup; it is null outside an OnBegin/OnEnd pair.
		/// </summary>
		private Fact<TextPosition> _factPosition;

		public HTMLElementMap(IHTMLFormatter htmlFormater, TextPositionMapCollection positionMappings)
		{
			_htmlFormater = htmlFormater;
			_positionMappings = positionMappings;
		}

		public TextPositionMapCollection PositionMap { get { return _positionMappings; } }

		public void OnBegin(IHTMLParser htmlParser)
		{
			// The lookup must be fetched before any element arrives, because every callback checks
			// it first.
			Initialise(htmlParser);
			_positionMappings.Clear();
			_htmlFormater.OnBegin(htmlParser);
		}

		public void OnEnd(IHTMLParser htmlParser)
		{
			_htmlFormater.OnEnd(htmlParser);
			_factPosition = null;
		}

		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			if(_factPosition == null)
				return;
			// Taking the offset before forwarding brackets exactly what the formatter writes, e.g.
			// 120 before and 126 after adds the span 120..126 for this tag.
			int nOutPos = _htmlFormater.OutputPosition;
			TextPosition txtPos = GetPosition(elementOpen);
			_htmlFormater.OnOpenTag(htmlParser, elementOpen, bSingle);
			// An element without a recorded source position is still formatted, but it adds no
			// mapping.
			if(txtPos != TextPosition.Empty)
				_positionMappings.AddPositions(txtPos, nOutPos, _htmlFormater.OutputPosition);
		}

		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if(_factPosition == null)
				return;
			int nOutPos = _htmlFormater.OutputPosition;
			TextPosition txtPos = GetPosition(elementText);
			_htmlFormater.OnTextBlock(htmlParser, elementText);
			if(txtPos != TextPosition.Empty)
				_positionMappings.AddPositions(txtPos, nOutPos, _htmlFormater.OutputPosition);
		}

		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			if(_factPosition == null)
				return;
			int nOutPos = _htmlFormater.OutputPosition;
			TextPosition txtPos = GetPosition(elementClose);
			_htmlFormater.OnCloseTag(htmlParser, elementClose);
			if(txtPos != TextPosition.Empty)
				_positionMappings.AddPositions(txtPos, nOutPos, _htmlFormater.OutputPosition);
		}

		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if(_factPosition == null)
				return;
			int nOutPos = _htmlFormater.OutputPosition;
			TextPosition txtPos = GetPosition(elementText);
			_htmlFormater.OnDirective(htmlParser, elementText);
			if(txtPos != TextPosition.Empty)
				_positionMappings.AddPositions(txtPos, nOutPos, _htmlFormater.OutputPosition);
		}

		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if(_factPosition == null)
				return;
			int nOutPos = _htmlFormater.OutputPosition;
			TextPosition txtPos = GetPosition(elementText);
			_htmlFormater.OnComment(htmlParser, elementText);
			if(txtPos != TextPosition.Empty)
				_positionMappings.AddPositions(txtPos, nOutPos, _htmlFormater.OutputPosition);
		}

		private void Initialise(IHTMLParser htmlParser)
		{
			// The fact is looked up by name in the parser's metadata and is null when absent.
			_factPosition = htmlParser.MetaData.Facts.Find<TextPosition>("SourcePostion");
		}

		/// <summary>
		/// Gives TextPosition.Empty when no lookup is held, which callers use to skip adding a
		/// mapping.
		/// </summary>
		private TextPosition GetPosition(HTMLElement htmlElement)
		{
			if(_factPosition != null)
				return _factPosition[htmlElement];
			return TextPosition.Empty;
		}
	}
}
