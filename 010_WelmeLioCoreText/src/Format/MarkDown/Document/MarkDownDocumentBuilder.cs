/*
 * Turns the parser's element callbacks into a node tree inside the given document. OnBegin resets
 * it and points the cursor at the root, and OnElement attaches each new node under the cursor and
 * indexes it. Open elements then descend and close elements climb back, and OnEnd stamps the final
 * source position; elements arriving before OnBegin are ignored.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Interface;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;

namespace WelmeLio.Core.Text.Format.MarkDown.Document
{
	public class MarkDownDocumentBuilder : IMarkDownProcessor
	{
		private readonly MarkDownDocument _document;
		private MarkDownNode _current;

		public MarkDownDocumentBuilder(MarkDownDocument document)
		{
			_document = document;
		}

		public MarkDownDocument Document
		{ get { return(_document); } }

		public void OnBegin(IMarkDownParser parser)
		{
			if(_document == null)
				return;

			_document.Reset();
			_current = _document;
		}

		public void OnEnd(IMarkDownParser parser)
		{
			if(_document != null && parser != null)
				_document.SetEnd(parser.SourcePosition);

			_current = null;
		}

		public void OnElement(IMarkDownParser parser, MarkDownElement element)
		{
			if(_current == null || element == null || _document == null)
				return;

			// A close always pops one level but sets End only when the tags match or both are
			// headings, so a Header2 closed by a Header3 close still gets its end.
			if(element.IsClose())
			{
				if(_current.Tag == element.Tag || (_current.Tag != TagID.None && MarkDownTagMapper.IsHeading(_current.Tag) && MarkDownTagMapper.IsHeading(element.Tag)))
					_current.SetEnd(element.End);

				if(_current.Parent != null)
					_current = _current.Parent;

				return;
			}

			MarkDownNode node = new MarkDownNode(element);

			_current.Add(node);
			_document.Index(node);

			if(element.IsOpen())
				_current = node;
		}
	}
}
