namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
	using System;
	using System.Text;
	using System.Linq;
	using System.Collections.Generic;

	using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
	using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

	#region StackElement
	/// <summary>
	/// Provides a LIFO stack object for HTMLData, with additional element navigation methods.
	/// </summary>
	public class StackElement : IElementStack
	{
		#region Private members
		/// <summary>
		/// The internal stack of HTMLData objects
		/// </summary>
		readonly List<HTMLElement> _lstTags = new List<HTMLElement>();
		#endregion
		#region Private Methods

		/// <summary>
		/// Cached result of Path; every change to the stack must set it back to null or Path would
		/// return an old value.
		/// </summary>
		private string _strPath;
		#endregion

		#region Constructor

		/// <summary>
		/// Initialises a new instance of the StackElement class
		/// </summary>
		public StackElement()
		{
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Returns TagID type of the last element in the stack
		/// </summary>
		public TagID LastElementID
		{
			get
			{
				int intIndex = _lstTags.Count - 1;
				if (intIndex >= 0) return _lstTags[intIndex].NameID;
				return TagID.Unknown;
			}
		}

		/// <summary>
		/// Returns the last element in the stack
		/// </summary>
		public HTMLElement LastElement
		{
			get
			{
				int intIndex = _lstTags.Count - 1;
				return intIndex >= 0 ? _lstTags[intIndex] : null;
			}
		}

		/// <summary>
		/// Gets the number of items in the stack
		/// </summary>
		public int Count
		{
			get { return _lstTags.Count; }
		}

		/// <summary>
		/// Extracts an element from the stack, without removing it
		/// </summary>
		/// <param name="intIndex">Index of the requested element</param>
		/// <returns>An instance of an HTMLData structure</returns>
		public HTMLElement this[int intIndex]
		{
			get { return _lstTags[intIndex]; }
		}

		/// <summary>
		/// Returns properties that describes the full path of the current
		/// stack content
		/// </summary>
		public string Path
		{
			get
			{
				// The cache is reused until Push, Clear or PopUnwind reset it.
				if (_strPath != null) return _strPath;
				StringBuilder sbOutput = new StringBuilder();
				foreach (HTMLElement elemIteration in _lstTags)
				{
					if (sbOutput.Length > 0) sbOutput.Append('/');
					// Example: a stack of html, body and p gives "html/body/p", outermost first.
					sbOutput.Append(elemIteration.NameID);
				}
				_strPath = sbOutput.ToString();
				return _strPath;
			}
		}
		#endregion

		#region Search / Find by TagID

		/// <summary>
		/// Determines whether the element is contained in the stack
		/// </summary>
		/// <param name="tiFind">Tag ID for the element to find</param>
		/// <returns>Boolean indicating whether the named element is contained in the stack</returns>
		public bool Contains(TagID tiFind)
		{
			return IndexOf(tiFind) != -1;
		}

		/// <summary>
		/// Determines whether any of the elements are contained in the stack
		/// </summary>
		/// <param name="atiFind">List of Tag ID for the element to find</param>
		/// <returns>Boolean indicating whether the named element is contained in the stack</returns>
		public bool ContainsAny(TagID[] atiFind)
		{
			return IndexOfAny(atiFind) != -1;
		}

		/// <summary>
		/// Executes a search on tag stack for the given ID
		/// </summary>
		/// <param name="tiFind">ID of element to find</param>
		/// <returns>The index of the element or -1 if not found</returns>
		public int IndexOf(TagID tiFind)
		{
			// Searches from the top, so the innermost match wins when a tag is nested in itself.
			for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				if (_lstTags[intIndex].NameID == tiFind) return intIndex;
			}
			// Not found
			return -1;
		}
		/// <summary>
		/// Executes a search on tag stack for the first of the given ID
		/// </summary>
		/// <param name="atiFind">List of IDs of element to find</param>
		/// <returns>The index of the first element or -1 if not found</returns>
		public int IndexOfAny(TagID[] atiFind)
		{
			for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				// Returns the innermost index holding any of the given IDs, not the first ID in
				// the array.
				if (atiFind.Contains(_lstTags[intIndex].NameID)) return intIndex;
			}
			// Not found
			return -1;
		}
		#endregion
		#region Search / Find by Matching

		/// <summary>
		/// Executes a search on tag stack for matching predicate
		/// </summary>
		/// <param name="intEndOffset">No of elements before the end of the stack to exclude from search</param>
		/// <param name="funcMatch">Predicate to match</param>
		/// <returns>The index of the element or -1 if not found</returns>
		public int IndexOf(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// intEndOffset skips that many top entries; e.g. with 5 entries and offset 1 the
			// search starts at index 3. An offset of Count or more finds nothing.
			for (int intIndex = _lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
			{
				if (funcMatch(_lstTags[intIndex])) return intIndex;
			}
			// Not found
			return -1;
		}

		/// <summary>
		/// Determines whether any of the predicates present in the stack and match
		/// </summary>
		/// <param name="funcMatch">Function to authenticate match</param>
		/// <returns>Boolean indicating whether the expression matched a tag in the stack</returns>
		public bool Contains(Func<HTMLElement, bool> funcMatch)
		{
			return Contains(0, funcMatch);
		}

		/// <summary>
		/// Determines whether any of the predicates present in the stack and match
		/// </summary>
		/// <param name="intEndOffset">No of elements before the end of the stack to exclude from search</param>
		/// <param name="funcMatch">Function to authenticate match</param>
		/// <returns>Boolean indicating whether the expression matched a tag in the stack</returns>
		public bool Contains(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			for (int intIndex = _lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
			{
				if (funcMatch(_lstTags[intIndex])) return true;
			}
			// Not found
			return false;
		}

		/// <summary>
		/// Searches for a element that matches the given criteria
		/// </summary>
		/// <param name="funcMatch">Function to authenticate match</param>
		/// <returns>Matching element, or null if none.</returns>
		public HTMLElement Find(Func<HTMLElement, bool> funcMatch)
		{
			for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				HTMLElement htmlElement = _lstTags[intIndex];
				if (funcMatch(htmlElement)) return htmlElement;
			}
			// Not found
			return null;
		}

		/// <summary>
		/// Iterates all tag elements in the stack
		/// </summary>
		public IEnumerable<HTMLElement> Iterate()
		{
			// Yields innermost first, the reverse of the order used by Path.
			for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				yield return _lstTags[intIndex];
			}
		}

		/// <summary>
		/// Iterates all tag elements in the stack which pass the predicate
		/// </summary>
		/// <param name="funcMatch">Function to authenticate match</param>
		/// <returns>A list of tag elements that matches the predicate</returns>
		public IEnumerable<HTMLElement> Iterate(Func<HTMLElement, bool> funcMatch)
		{
			for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				HTMLElement htmlElement = _lstTags[intIndex];
				if (funcMatch(htmlElement))
					yield return htmlElement;
			}
		}
		#endregion
		#region Push / Pop

		/// <summary>
		/// Clears the tag stack
		/// </summary>
		internal void Clear()
		{
			_lstTags.Clear();
			_strPath = null;
		}

		/// <summary>
		/// Pushes an element onto the tag stack
		/// </summary>
		/// <param name="elementAdd">Element to add</param>
		internal void Push(HTMLElement elementAdd)
		{
			// Text blocks are never pushed, so the stack holds only tags.
			if (elementAdd is HTMLElementText) return;
			_lstTags.Add(elementAdd);
			_strPath = null;
		}

		/// <summary>
		/// Finds the most recent element in the tag stack with the given ID, without removing it.
		/// </summary>
		/// <param name="tiFind">ID of element to search for</param>
		/// <returns>Matching element, or null if none.</returns>
		internal HTMLElement FindMatching(TagID tiFind)
		{
			int intIndex = IndexOf(tiFind);
			return intIndex != -1 ? _lstTags[intIndex] : null;
		}
		
		/// <summary>
		/// Removes an element from the tag stack and unwinds any remaining open tags.
		/// </summary>
		/// <param name="tiRemove">ID of element unwind from</param>
		internal void PopUnwind(TagID tiRemove)
		{
			int intIndex = IndexOf(tiRemove);
			if (intIndex == -1) return;
			// Removes the matched tag and everything opened after it, closing any tags left open
			// inside; a tag not on the stack changes nothing.
			_lstTags.RemoveRange(intIndex, _lstTags.Count - intIndex);
			_strPath = null;
		}

		#endregion
	}
	#endregion
}
