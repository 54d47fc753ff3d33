/*
 * Defines a node in an HTML document tree that links to its parent, its owning collection and its
 * children, and wraps the elements read from the markup. A node can be reached by a path string,
 * searched or iterated with filters, and extended by adding HTML snippets. It can also return its
 * document and its inner HTML.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Navigation;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  public interface IHTMLNode
  {
    IHTMLNode Parent { get; }

    HTMLNodeCollection Owner { get; }

    HTMLNodeCollection Children { get; }

    HTMLElement Element { get; }

    HTMLElementOpen BranchElement { get; }

    /// <summary>
    /// CloseElement is the only property of this interface with a setter, so any implementation
    /// must accept a close element assigned from outside.
    /// </summary>
    HTMLElementClose CloseElement { get; set; }

    int Depth { get; }

    string Path { get; }

    bool IsBranch { get; }

    int ContentSize { get; }

    int ChildCount { get; }

    bool HasChildren { get; }

    string GetPath();

    IHTMLNode GotoPath( string strPath );

    IHTMLNode AddPath( string strPath );

    IHTMLNode PathFind( Func<IHTMLNode, bool> funcFilter, bool bIncludeThis );

    IEnumerable<IHTMLNode> PathIterate( bool bIncludeThis );

    IEnumerable<IHTMLNode> PathIterate( Func<IHTMLNode, bool> funcFilter, bool bIncludeThis );

    HTMLNodeIterator CreateIterator();

    void AddHTMLSnippet( string strSource );

    HTMLDocument GetDocument();

    string GetInnerHTML();
  }
}
