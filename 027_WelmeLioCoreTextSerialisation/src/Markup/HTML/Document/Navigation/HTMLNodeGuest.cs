/*
 * Wraps another node so that the same hosted node can sit in a further collection under an owner
 * of its own. Every read, navigation, path and snippet call is passed to the hosted node, while
 * the owning collection, and so Parent, belongs to the guest alone. A collection attaches itself
 * through OwnerAttatch and must detach through OwnerDetatch with the same reference before any
 * other collection can attach. Because Children, the CloseElement setter and AddHTMLSnippet act on
 * the hosted node, changes made through the guest show through the host and through any other
 * guest of it.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Navigation
{
    public class HTMLNodeGuest : IHTMLNode, IHTMLNode_Int
    {
        /// <summary>
        /// Set and cleared only through the two IHTMLNode_Int members; null while the guest is in
        /// no collection.
        /// </summary>
        private HTMLNodeCollection _nodeCollectionOwner;

        /// <summary>
        /// Fixed at construction; every member except the owner members forwards here, so a null
        /// host makes those members throw NullReferenceException.
        /// </summary>
        private readonly IHTMLNode _htmlNodeHosted;

        internal HTMLNodeGuest(IHTMLNode htmlNodeHosted)
        {
            _htmlNodeHosted = htmlNodeHosted;
        }

        public IHTMLNode Parent
        {
            get
            {
                // Parent comes from the guest's own collection rather than from the hosted node,
                // so a guest outside any collection has no parent.
                if (_nodeCollectionOwner == null)
                {
                    return null;
                }

                return _nodeCollectionOwner.Owner;
            }
        }

        public HTMLNodeCollection Owner
        {
            get
            {
                return _nodeCollectionOwner;
            }
        }

        public HTMLNodeCollection Children
        {
            get
            {
                return _htmlNodeHosted.Children;
            }
        }

        public HTMLElement Element
        {
            get
            {
                return _htmlNodeHosted.Element;
            }
        }

        public HTMLElementOpen BranchElement
        {
            get
            {
                return _htmlNodeHosted.BranchElement;
            }
        }

        public HTMLElementClose CloseElement
        {
            get
            {
                return _htmlNodeHosted.CloseElement;
            }
            set
            {
                // Writes through to the hosted node, so the change is seen wherever that node
                // appears.
                _htmlNodeHosted.CloseElement = value;
            }
        }

        public int Depth
        {
            get
            {
                // Depth and Path are taken from the hosted node, and the guest passes nothing
                // about its own owner into them.
                return _htmlNodeHosted.Depth;
            }
        }

        public string Path
        {
            get
            {
                return _htmlNodeHosted.Path;
            }
        }

        public bool IsBranch
        {
            get
            {
                return _htmlNodeHosted.IsBranch;
            }
        }

        public int ContentSize
        {
            get
            {
                return _htmlNodeHosted.ContentSize;
            }
        }

        public int ChildCount
        {
            get
            {
                return _htmlNodeHosted.ChildCount;
            }
        }

        public bool HasChildren
        {
            get
            {
                return _htmlNodeHosted.HasChildren;
            }
        }

        public string GetPath()
        {
            return _htmlNodeHosted.GetPath();
        }

        public IHTMLNode GotoPath(string strPath)
        {
            return _htmlNodeHosted.GotoPath(strPath);
        }

        public IHTMLNode AddPath(string strPath)
        {
            return _htmlNodeHosted.AddPath(strPath);
        }

        public IHTMLNode PathFind(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis)
        {
            return _htmlNodeHosted.PathFind(funcFilter, bIncludeThis);
        }

        public IEnumerable<IHTMLNode> PathIterate(bool bIncludeThis)
        {
            return _htmlNodeHosted.PathIterate(bIncludeThis);
        }

        public IEnumerable<IHTMLNode> PathIterate(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis)
        {
            return _htmlNodeHosted.PathIterate(funcFilter, bIncludeThis);
        }

        public HTMLNodeIterator CreateIterator()
        {
            return _htmlNodeHosted.CreateIterator();
        }

        public void AddHTMLSnippet(string strSource)
        {
            // The snippet is added to the hosted node, not to anything held by the guest.
            _htmlNodeHosted.AddHTMLSnippet(strSource);
        }

        public HTMLDocument GetDocument()
        {
            return _htmlNodeHosted.GetDocument();
        }

        public string GetInnerHTML()
        {
            return _htmlNodeHosted.GetInnerHTML();
        }

        void IHTMLNode_Int.OwnerAttatch(HTMLNodeCollection nodeCollectionOwner)
        {
            // Attaching twice throws, even with the same collection, so a collection must detach
            // the guest before adding it again.
            if (_nodeCollectionOwner != null)
                throw new ArgumentException("Node already has an owner.");

            _nodeCollectionOwner = nodeCollectionOwner;
        }

        void IHTMLNode_Int.OwnerDetatch(HTMLNodeCollection nodeCollectionOwner)
        {
            // Compared by reference: only the attached collection may detach. Detaching an
            // unattached guest with null passes, as both sides are null.
            if (!ReferenceEquals(nodeCollectionOwner, _nodeCollectionOwner))
                throw new ArgumentException("Node can only be detached by owner.");

            _nodeCollectionOwner = null;
        }
    }
}
