/*
 * Declares a read-only view of a stack of parsed HTMLElement entries. Callers can read the last
 * element and its TagID, the count, any entry by index and a path string. They can also search or
 * enumerate entries by TagID, by a set of TagIDs, by element reference or by a predicate. The
 * interface has no push or pop, so only the implementing type changes the stack.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface;
public interface IElementStack
{
    TagID LastElementID
    {
        get;
    }

    HTMLElement LastElement
    {
        get;
    }

    int Count
    {
        get;
    }

    HTMLElement this[int intIndex]
    {
        get;
    }

    string Path
    {
        get;
    }

    bool Contains(TagID tiFind);
    bool ContainsAny(TagID[] atiFind);
    int IndexOf(TagID tiFind);
    int IndexOfAny(TagID[] atiFind);
    int IndexOf(int intEndOffset, Func<HTMLElement, bool> funcMatch);
    bool Contains(HTMLElement element);
    bool Contains(int intEndOffset, HTMLElement element);
    bool Contains(Func<HTMLElement, bool> funcMatch);
    bool Contains(int intEndOffset, Func<HTMLElement, bool> funcMatch);
    HTMLElement Find(Func<HTMLElement, bool> funcMatch);
    IEnumerable<HTMLElement> Iterate();
    /// <summary>
    /// The constraint limits T to HTMLElement and its subclasses.
    /// </summary>
    IEnumerable<T> Iterate<T>()
        where T : HTMLElement;
    IEnumerable<HTMLElement> Iterate(Func<HTMLElement, bool> funcMatch);
    IEnumerable<HTMLElement> Iterate(int intEndOffset, Func<HTMLElement, bool> funcMatch);

}
