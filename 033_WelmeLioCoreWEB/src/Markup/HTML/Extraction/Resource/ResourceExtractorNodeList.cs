using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
	/// <summary>
	/// Processor class that will parse the HTML file and only pick specific elements in the HTML based on the parameters passing it into the 
	/// class.
	/// </summary>
	public class ResourceExtractorNodeList : IHTMLProcessor
	{
		/// <summary>
		/// Only accepted nodes are stored here, so once the cap is reached this list stops growing
		/// while the total count keeps rising.
		/// </summary>
		private readonly List<HTMLElement> _listOutput = new List<HTMLElement>();
		private readonly Dictionary<StructureType, int> _dictNodeCounts = new Dictionary<StructureType, int>();
		private readonly TextCleaner _textCleaner = new TextCleaner();
		/// <summary>
		/// A value of -1 means no cap; any other value limits how many nodes are kept, so 0 keeps
		/// none.
		/// </summary>
		private readonly int _intMaximumNodes = -1;
		private readonly Func<HTMLElement, bool> _funcFilter;
		private int _intTotalNodes;

		/// <summary>
		/// Default Constructor that captures all nodes
		/// </summary>
		public ResourceExtractorNodeList()
		{
		}

		/// <summary>
		/// Constructor that specifies the maximum number of nodes to capture
		/// </summary>
		/// <param name="intMaximumNodes">Maximum number of nodes to extract</param>
		/// <param name="funcFilter">Optional filter to control which elements are captured.</param>
		public ResourceExtractorNodeList(int intMaximumNodes, Func<HTMLElement, bool> funcFilter)
		{
			_intMaximumNodes = intMaximumNodes;
			_funcFilter = funcFilter;
		}

		/// <summary>
		/// GETTER: List of HTML Nodes that have been parsed from the HTML file.
		/// </summary>
		public List<HTMLElement> Nodes => _listOutput;

		/// <summary>
		/// GETTER: Total number of nodes that the parser identified; this might be a larger number than
		/// what are contained in the <see cref="Nodes"/> property list if a <see cref="_intMaximumNodes"/> value
		/// had been set.
		/// </summary>
		public int TotalNodes => _intTotalNodes;

		/// <inheritdoc />
		public void OnBegin(IHTMLParser htmlParser)
		{
			// The output list is not cleared here, so reusing one instance across several parses
			// appends to the earlier nodes.
			_dictNodeCounts.Clear();
			_intTotalNodes = 0;
		}

		/// <inheritdoc />
		public void OnEnd(IHTMLParser htmlParser)
		{
		}

		/// <inheritdoc />
		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			if (AcceptNode(elementOpen))
				_listOutput.Add(elementOpen);

			// Counted whether or not the node was accepted, so the total covers every node the
			// parser reported.
			this._intTotalNodes++;
		}

		/// <inheritdoc />
		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// Text blocks that clean down to nothing are dropped before the filter and are not
			// counted in the total.
			if (string.IsNullOrEmpty(_textCleaner.CleanText(elementText.Content)))
				return;

			if (AcceptNode(elementText))
				_listOutput.Add(elementText);

			this._intTotalNodes++;
		}

		/// <inheritdoc />
		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			if (AcceptNode(elementClose))
				_listOutput.Add(elementClose);

			this._intTotalNodes++;
		}

		/// <inheritdoc />
		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if (AcceptNode(elementText))
				_listOutput.Add(elementText);

			this._intTotalNodes++;
		}

		/// <inheritdoc />
		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if (AcceptNode(elementText))
				_listOutput.Add(elementText);

			this._intTotalNodes++;
		}

		/// <summary>
		/// Filter node elements that are valid to keep
		/// </summary>
		/// <param name="htmlElement">HTML Element</param>
		/// <returns>True if node is valid, False if node is invalid</returns>
		private bool AcceptNode(HTMLElement htmlElement)
		{
			if (_funcFilter == null || _funcFilter(htmlElement))
			{
				int intCount = 0;
				// TryGetValue leaves the count at 0 for a structure type not seen yet, so the
				// first hit stores 1.
				this._dictNodeCounts.TryGetValue(htmlElement.Structure, out intCount);
				// Per-type counts include nodes that passed the filter but were turned away by the
				// cap.
				this._dictNodeCounts[htmlElement.Structure] = ++intCount;

				// With a cap of 3, the fourth accepted node sees a count of 3 and is rejected.
				if (_intMaximumNodes == -1 || _listOutput.Count < _intMaximumNodes)
					return true;
			}
			return false;
		}
	}
}
