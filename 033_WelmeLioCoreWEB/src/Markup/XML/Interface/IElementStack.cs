/*
 * Declares a read-only view of a stack of XML elements. It exposes the last element, the count,
 * indexed access and a path string. It also offers predicate lookup, membership tests and
 * iteration, with overloads that take an extra intEndOffset argument.
 */
using WelmeLio.Core.WEB.Markup.XML.Elements;

using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.XML.Interface {
	public interface IElementStack
	{
		XMLElement												LastElement						{ get; }
		int														Count							{ get; }
		XMLElement												this[int intIndex]				{ get; }
		string													Path							{ get; }

		int														IndexOf(int intEndOffset, Func<XMLElement, bool> funcMatch);
		
		bool													Contains(XMLElement element);
		bool													Contains(int intEndOffset, XMLElement element);
		bool													Contains(Func<XMLElement, bool> funcMatch);
		bool													Contains(int intEndOffset, Func<XMLElement, bool> funcMatch);

		XMLElement												Find(Func<XMLElement, bool> funcMatch);

		IEnumerable<XMLElement>									Iterate();
		/// <summary>
		/// Yields only elements that can be typed as T, which must derive from XMLElement.
		/// </summary>
		IEnumerable<T>											Iterate<T>()							where T : XMLElement;
		IEnumerable<XMLElement>									Iterate(Func<XMLElement, bool> funcMatch);
		IEnumerable<XMLElement>									Iterate(int intEndOffset, Func<XMLElement, bool> funcMatch);
	}
}
