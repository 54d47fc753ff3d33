/*
 * Exposes a stack of HTML elements for reading only: it has no members that push or pop, so only
 * the implementing code can change it. Elements can be read by index, matched by TagID or by a
 * predicate, and enumerated with or without a filter. Path gives the stack as a single string.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface
{
  public interface IElementStack
  {
    TagID LastElementID { get; }

    HTMLElement LastElement { get; }

    int Count { get; }

    HTMLElement this[ int intIndex ]
    {
      get;
    }

    string Path { get; }

    bool Contains( TagID tiFind );

    bool ContainsAny( TagID[] atiFind );

    int IndexOf( TagID tiFind );

    int IndexOfAny( TagID[] atiFind );

    int IndexOf( int intEndOffset, Func<HTMLElement, bool> funcMatch );

    bool Contains( Func<HTMLElement, bool> funcMatch );

    bool Contains( int intEndOffset, Func<HTMLElement, bool> funcMatch );

    HTMLElement Find( Func<HTMLElement, bool> funcMatch );

    IEnumerable<HTMLElement> Iterate();

    IEnumerable<HTMLElement> Iterate( Func<HTMLElement, bool> funcMatch );
  }
}
