/*
 * Holds the ordered children of one owner node and reports structural changes to the owner's
 * document. An add wraps an element in a new HTMLNode, or wraps an existing node in a guest node.
 * It then asks OnNodeAdding whether to cancel, puts the node in the list, attaches it to this
 * collection and reports OnNodeAdded with the final index. A removal asks OnNodeRemoveing first,
 * then detaches, removes and reports OnNodeRemoved with the element. Clear only detaches, and an
 * owner with no document gets no cancellation and no notifications.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

    /// <summary>
    /// The owner is fixed at construction, and every notifier reaches the document through it.
    /// </summary>
    public class HTMLNodeCollection
    {
        // ====================================================================================================
        private readonly IHTMLNode                 _nodeOwner;

        /// <summary>
        /// The order in this list is the child order, and the indices passed to the document's
        /// notifications refer to it.
        /// </summary>
        private readonly List<IHTMLNode>           _listNodes = new List<IHTMLNode>();

        // ====================================================================================================
        internal HTMLNodeCollection(IHTMLNode nodeOwner)
        {
            _nodeOwner = nodeOwner;
        }

        // ====================================================================================================
        public IHTMLNode Owner
        {
            get
            {
                return (_nodeOwner);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public int Count
        {
            get
            {
                return (_listNodes.Count);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public IHTMLNode this[int intIndex]
        {
            get
            {
                // As with List, an index outside 0..Count-1 throws ArgumentOutOfRangeException.
                return (_listNodes[intIndex]);
            }
        }

        // ====================================================================================================
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public IEnumerator<IHTMLNode> GetEnumerator()
        {
            // Hands out the list's own enumerator, so adding or removing children during a foreach
            // over this collection makes the next MoveNext throw InvalidOperationException.
            return (_listNodes.GetEnumerator());
        }

        public IHTMLNode Add(TagID tagId)
        {
            IHTMLNode nodeAdded = null;

            // Builds a bare TagOpen element with no name text and no attribute content. The node
            // comes from Add(HTMLElement), so the result is null if the document cancels the
            // addition.
            HTMLElement elementAdd = new HTMLElementOpen(ML.Elements.StructureType.TagOpen, tagId);

            nodeAdded = Add(elementAdd);

            return (nodeAdded);
        }

        /// <summary>
        /// Returns the first child with this tag ID and creates and appends one only when none
        /// exists. If the document cancels that creation, the result is null.
        /// </summary>
        public IHTMLNode FindAdd(TagID tagId)
        {
            IHTMLNode nodeFindAdd = FindFirst(tagId);

            if (nodeFindAdd == null)
            {
                HTMLElement elementAdd = new HTMLElementOpen(ML.Elements.StructureType.TagOpen, tagId);

                nodeFindAdd = Add(elementAdd);
            }

            return (nodeFindAdd);
        }

        public IHTMLNode Add(HTMLElement htmlElement)
        {
            // A true result from _NodeAdding cancels the add, and the document sees only the bare
            // element before any node exists for it.
            if (!_NodeAdding(htmlElement))
            {
                IHTMLNode nodeAdd = new HTMLNode(htmlElement);

                _listNodes.Add(nodeAdd);

                // The node is attached after it is in the list, and OnNodeAdded fires last with
                // index Count-1. For example, the index is 2 when two children existed before.
                _NodeAttatch(nodeAdd);

                _NodeAdded(_listNodes.Count - 1, nodeAdd);

                return (nodeAdd);
            }

            return (null);
        }

        public IHTMLNode Insert(int intIndex, HTMLElement htmlElement)
        {
            if (!_NodeAdding(htmlElement))
            {
                IHTMLNode nodeAdd = new HTMLNode(htmlElement);

                // intIndex must be 0..Count, or List.Insert throws, but only after the document
                // has already approved through OnNodeAdding.
                _listNodes.Insert(intIndex, nodeAdd);

                _NodeAttatch(nodeAdd);

                _NodeAdded(intIndex, nodeAdd);

                return (nodeAdd);
            }
            
            return (null);
        }

        /// <summary>
        /// Wraps an existing node in an HTMLNodeGuest instead of creating an HTMLNode. The document
        /// is asked about the wrapped node's element, and the list holds the returned guest, not
        /// htmlNode.
        /// </summary>
        public IHTMLNode AddGuest(IHTMLNode htmlNode)
        {
            if (!_NodeAdding(htmlNode.Element))
            {
                IHTMLNode nodeAdd = new Navigation.HTMLNodeGuest(htmlNode);

                _listNodes.Add(nodeAdd);

                _NodeAttatch(nodeAdd);

                _NodeAdded(_listNodes.Count - 1, nodeAdd);

                return (nodeAdd);
            }

            return (null);
        }

        /// <summary>
        /// Positioned form of AddGuest. This overload takes a concrete HTMLNode rather than an
        /// IHTMLNode.
        /// </summary>
        public IHTMLNode InsertGuest(int intIndex, HTMLNode htmlNode)
        {
            if (!_NodeAdding(htmlNode.Element))
            {
                IHTMLNode nodeAdd = new Navigation.HTMLNodeGuest(htmlNode);

                _listNodes.Insert(intIndex, nodeAdd);

                _NodeAttatch(nodeAdd);

                _NodeAdded(intIndex, nodeAdd);

                return (nodeAdd);
            }

            return (null);
        }

        public void Remove(HTMLElement htmlElement)
        {
            // Removes every child whose element is this exact instance, compared by reference. The
            // index advances only when nothing was removed, because RemoveAt shifts the next child
            // into the current slot. A child whose removal the document cancels is stepped over
            // and stays.
            for (int intIndex = 0; intIndex < _listNodes.Count; )
            {
                if (ReferenceEquals(_listNodes[intIndex].Element, htmlElement))
                {
                    IHTMLNode nodeRemove = _listNodes[intIndex];

                    if (!_NodeRemoveing(intIndex, nodeRemove))
                    {
                        _NodeDetatch(nodeRemove);

                        _listNodes.RemoveAt(intIndex);

                        _NodeRemoved(nodeRemove.Element);
                    }
                    else
                        intIndex++;
                }
                else
                    intIndex++;
            }
        }

        /// <summary>
        /// Finds the node with List.IndexOf. A null node, or one not in this collection, is ignored
        /// without any notification.
        /// </summary>
        public void Remove(IHTMLNode htmlNode)
        {
            IHTMLNode nodeRemove = htmlNode;

            if (nodeRemove != null)
            {
                int intIndex = _listNodes.IndexOf(nodeRemove);

                if ((intIndex != -1) &&
                    (!_NodeRemoveing(intIndex, nodeRemove)))
                {
                    _NodeDetatch(nodeRemove);

                    _listNodes.RemoveAt(intIndex);

                    _NodeRemoved(nodeRemove.Element);
                }
            }
        }

        public void RemoveAt(int intIndex)
        {
            // Unlike Remove, an index out of range throws here before the document is asked.
            IHTMLNode nodeRemove = _listNodes[intIndex];

            // The document sees the node still in place at intIndex, and the detach runs before
            // the list removal. OnNodeRemoved receives only the element.
            if (!_NodeRemoveing(intIndex, nodeRemove))
            {
                _NodeDetatch(nodeRemove);

                _listNodes.RemoveAt(intIndex);

                _NodeRemoved(nodeRemove.Element);
            }
        }

        /// <summary>
        /// Detaches each child and empties the list without asking or notifying the document, so
        /// nothing here can be cancelled.
        /// </summary>
        public void Clear()
        {
            foreach (IHTMLNode htmlNodeClear in _listNodes)
            {
                _NodeDetatch(htmlNodeClear);
            }

            _listNodes.Clear();
        }

        // ----------------------------------------------------------------------------------------------------
        public IHTMLNode FindFirst(TagID tagId)
        {
            // Scans from index 0, so the earliest child with a matching tag ID wins.
            int intIndex = IndexOf(nd => (nd.Element.NameID == tagId));

            if (intIndex != -1)
                return (_listNodes[intIndex]);

            return (null);
        }

        // ----------------------------------------------------------------------------------------------------
        public int IndexOf(Predicate<IHTMLNode> predMatch)
        {
            // Returns the index of the first child the predicate accepts, or -1. The predicate
            // runs on the children in order and stops at the first match.
            for (int intIndex = 0; intIndex < _listNodes.Count; intIndex++)
            {
                if (predMatch(_listNodes[intIndex]))
                    return (intIndex);
            }

            return (-1);
        }

        // ----------------------------------------------------------------------------------------------------
        #endregion
        #region NOTIFIERS

        // ----------------------------------------------------------------------------------------------------
        private void _NodeAttatch(IHTMLNode htmlNode)
        {
            // Only nodes that implement IHTMLNode_Int are told their owner. Other IHTMLNode
            // implementations are kept in the list without that link.
            IHTMLNode_Int htmlNodeInt = htmlNode as IHTMLNode_Int;

            if (htmlNodeInt != null)
                htmlNodeInt.OwnerAttatch(this);
        }

        // ----------------------------------------------------------------------------------------------------
        private void _NodeDetatch(IHTMLNode htmlNode)
        {
            IHTMLNode_Int htmlNodeInt = htmlNode as IHTMLNode_Int;

            if (htmlNodeInt != null)
                htmlNodeInt.OwnerDetatch(this);
        }

        // ----------------------------------------------------------------------------------------------------
        private bool _NodeAdding(HTMLElement htmlElement)
        {
            // The document is fetched through the owner on every call, so each notification uses
            // whatever document the owner reports at that moment.
            HTMLDocument htmlDocument = _nodeOwner.GetDocument();
            if (htmlDocument != null)
            {
                // True cancels the addition, and the callers then return null.
                return (htmlDocument.OnNodeAdding(this, htmlElement));
            }

            return (false);
        }

        // ----------------------------------------------------------------------------------------------------
        private void _NodeAdded(int intIndex, IHTMLNode htmlNode)
        {
            HTMLDocument htmlDocument = _nodeOwner.GetDocument();
            if (htmlDocument != null)
            {
                htmlDocument.OnNodeAdded(this, intIndex, htmlNode);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        private bool _NodeRemoveing(int intIndex, IHTMLNode htmlNode)
        {
            HTMLDocument htmlDocument = _nodeOwner.GetDocument();
            if (htmlDocument != null)
            {
                // True cancels the removal and leaves the node in the list and attached.
                return (htmlDocument.OnNodeRemoveing(this, intIndex, htmlNode));
            }

            return (false);
        }

        // ----------------------------------------------------------------------------------------------------
        private void _NodeRemoved(HTMLElement htmlElement)
        {
            HTMLDocument htmlDocument = _nodeOwner.GetDocument();
            if (htmlDocument != null)
            {
                htmlDocument.OnNodeRemoved(this, htmlElement);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        #endregion
    }
}
