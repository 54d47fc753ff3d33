/*
 * Builds a MarkDownLayout tree from parser element events. OnBegin resets the document and makes
 * it the current node. Each open element is added as a child and becomes current. Each close
 * element sets the current node's end and steps back up to its parent.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Interface;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;
using System;
using System.Linq;

namespace WelmeLio.Core.Text.Format.MarkDown.Document
{
	public class MarkDownLayoutBuilder : IMarkDownProcessor
	{
		private readonly MarkDownLayout _document;
		private MarkDownLayoutNode _current;

		public MarkDownLayoutBuilder(MarkDownLayout document)
		{
			_document = document;
		}

		/// <summary>
		/// Gets the document frame built by this processor.
		/// </summary>
		public MarkDownLayout Document
		{
			get { return _document; }
		}

		public void OnBegin(IMarkDownParser parser)
		{
			if (_document == null)
				return;

			_document.Reset();
			_current = _document;
		}

		public void OnEnd(IMarkDownParser parser)
		{
			if (_document != null && parser != null)
				_document.SetEnd(parser.SourcePosition);

			_current = null;
		}

		public void OnElement(IMarkDownParser parser, MarkDownElement element)
		{
			if (_current == null || element == null || _document == null)
				return;

			if (element.Tag == TagID.SoftBreak || element.Tag == TagID.HardBreak)
				return;

			if (element.IsClose())
			{
				// A close matches when its tag equals the current node's tag, or when both are
				// heading tags of any level. Otherwise the end is left as created, but the builder
				// still moves up one level.
				if (_current.Tag == element.Tag || _current.Tag != TagID.None && MarkDownTagMapper.IsHeading(_current.Tag) && MarkDownTagMapper.IsHeading(element.Tag))
					_current.SetEnd(element.End);

				if (_current.Parent != null)
					_current = _current.Parent;

				return;
			}

			var nodeNew = new MarkDownLayoutNode(element.Tag, element.ID, element.Start, element.End);

			_current.Add(nodeNew);
			_document.Index(nodeNew);

			// Other elements are added as leaves and do not become current, so the elements after
			// them attach to the same parent.
			if (element.IsOpen())
				_current = nodeNew;
		}

	}

}
