/*
 * Contract for a node in a parsed HTML tree. It covers the node's place in the tree (parent,
 * owning collection, children, depth and path) and the opening, branch and closing elements it
 * wraps. It also covers navigating to or creating nodes by path, searching or iterating along
 * paths, appending parsed HTML snippets, reaching the root and producing inner HTML.
 */
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    public interface IHTMLNode
    {
        IHTMLNode Parent { get; }
        HTMLNodeCollection Owner { get; }
        HTMLNodeCollection Children { get; }
        HTMLElement Element { get; }
        HTMLElementOpen OpenElement { get; }
        HTMLElementOpen BranchElement { get; }
        HTMLElementClose CloseElement { get; set; }
        int Depth { get; }
        string Path { get; }
        bool IsBranch { get; }
        int ContentSize { get; }
        int ChildCount { get; }
        bool HasChildren { get; }
        string GetPath();
        IHTMLNode GotoPath(string strPath);
        IHTMLNode AddPath(string strPath);
        IHTMLNode PathFind(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis);
        IEnumerable<IHTMLNode> PathIterate(bool bIncludeThis);
        IEnumerable<IHTMLNode> PathIterate(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis);
        HTMLNodeIterator CreateIterator();
        void AddHTMLSnippet(string strSource);
        HTMLNodeRoot GetRoot();
        string GetInnerHTML();
    }
}
