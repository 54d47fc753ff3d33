using WelmeLio.Core.Text.Format.XML.Elements;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Format.XML.Interface;

/// <summary>
/// Access to element stack from outside the parser - Childred  have their metadata blocks,
/// enumeratable - better we then just extended IObjectStack to IEnumerable and stored
/// all items upwards
/// </summary>
public interface IElementStack
{
    //an element has further information about meaning
    XMLElement LastElement
    {
        get;
    }

    int Count
    {
        get;
    }

    XMLElement this[int intIndex]
    {
        get;
    }

    string Path
    {
        get;
    }

    /// <summary>
    /// intEndOffset limits the search to part of the stack.
    /// </summary>
    int IndexOf(int intEndOffset, Func<XMLElement, bool> funcMatch);
    bool Contains(XMLElement element);
    bool Contains(int intEndOffset, XMLElement element);
    bool Contains(Func<XMLElement, bool> funcMatch);
    bool Contains(int intEndOffset, Func<XMLElement, bool> funcMatch);
    XMLElement Find(Func<XMLElement, bool> funcMatch);
    IEnumerable<XMLElement> Iterate();
    IEnumerable<T> Iterate<T>()
        where T : XMLElement;
    IEnumerable<XMLElement> Iterate(Func<XMLElement, bool> funcMatch);
    IEnumerable<XMLElement> Iterate(int intEndOffset, Func<XMLElement, bool> funcMatch);

}
