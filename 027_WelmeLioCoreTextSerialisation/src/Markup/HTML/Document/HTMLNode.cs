/*
 * Represents a parsed HTML document as a tree, where each HTMLNode wraps one HTMLElement and sits
 * inside an HTMLNodeCollection owned by its parent. A node has no parent pointer of its own: its
 * parent is the Owner of the collection it is attached to, set and cleared through the
 * IHTMLNode_Int attach and detach methods. HTMLDocument is the root, a node whose element is null,
 * and it holds the shared metadata store, the tag-name cache used to parse path strings, and the
 * add and remove events. These events are raised through its protected internal On... methods,
 * which collection code can call. Paths are built only from open-tag ancestors, so the root and
 * text nodes never appear in them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Navigation;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Formating;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Parsing;
using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;
using WelmeLio.Core.Text.Serialisation.Shared;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document {
    /// <summary>
    /// A null element marks the fake root; any other node wraps a non-close element, and only open
    /// tags or the root get a child collection.
    /// </summary>
    public class HTMLNode : IHTMLNode, IHTMLNode_Int {
        /// <summary>
        /// Set only by OwnerAttatch and cleared only by OwnerDetatch; Parent, Depth, GetPath and
        /// GetDocument all walk upward through it.
        /// </summary>
        private HTMLNodeCollection _nodeCollectionOwner;
        /// <summary>
        /// Created on first read of Children, so ChildCount and HasChildren can report zero without
        /// allocating it.
        /// </summary>
        private HTMLNodeCollection _nodesChildren;

        private readonly HTMLElement		_htmlElement;
        /// <summary>
        /// Paired closing tag, kept only for open-tag nodes and checked by name in the CloseElement
        /// setter.
        /// </summary>
        private HTMLElementClose _htmlElementClose;

        #region Constructors

        /// <summary>
        /// Used by HTMLDocument to build the root, which wraps no element.
        /// </summary>
        protected HTMLNode() {
            this._htmlElement = null; // Create a fake root node
        }

        /// <summary>
        /// Close tags never get their own node; they are attached to the matching open-tag node
        /// through CloseElement instead.
        /// </summary>
        internal HTMLNode(HTMLElement htmlElement) {
            if(htmlElement.Structure == StructureType.TagClose)
                throw new ArgumentException("Cannot create a node for a close tag.");

            this._htmlElement = htmlElement;
        }

        #endregion

        #region Navigation
        /// <summary>
        /// Null when the node is not in any collection, which includes the document root.
        /// </summary>
        public IHTMLNode Parent {
            get {
                return this._nodeCollectionOwner == null ? null : this._nodeCollectionOwner.Owner;
            }
        }

        public HTMLNodeCollection Owner {
            get {
                return this._nodeCollectionOwner;
            }
        }

        /// <summary>
        /// Returns null for text and other non-open elements; for the root or an open tag, the
        /// collection is created on first access with this node as its owner.
        /// </summary>
        public HTMLNodeCollection Children {
            get {
                if(this._nodesChildren == null) {
                    if(this._IsContainer(this._htmlElement)) {
                        this._nodesChildren = new HTMLNodeCollection(this);
                    }
                }
                return this._nodesChildren;
            }
        }
        #endregion

        public HTMLElement Element {
            get {
                return this._htmlElement;
            }
        }

        /// <summary>
        /// Null for the root and for any non-open element; the cast can also give null if an
        /// open-structure element is not an HTMLElementOpen.
        /// </summary>
        public HTMLElementOpen BranchElement {
            get {
                if(this._htmlElement == null)
                    return null;

                if(this._htmlElement.Structure != StructureType.TagOpen) {
                    return null;
                }

                return this._htmlElement as HTMLElementOpen;
            }
        }

        /// <summary>
        /// The getter yields null unless this node is an open tag.
        /// </summary>
        public HTMLElementClose CloseElement {
            get {
                if(this._htmlElement == null)
                    return null;

                if(this._htmlElement.Structure != StructureType.TagOpen) {
                    return null;
                }

                return this._htmlElementClose;
            }
            // On the root or a non-open node the value is ignored without error; null clears the
            // pairing, and a tag whose NameID differs from the open tag throws.
            set {
                if(this._htmlElement == null)
                    return;

                if(this._htmlElement.Structure != StructureType.TagOpen) {
                    return;
                }

                if(value != null && value.NameID != this._htmlElement.NameID)
                    throw new ArgumentException("Close tag does not match open tag.");

                this._htmlElementClose = value;
            }
        }

        /// <summary>
        /// Counts the ancestors by walking the whole parent chain on every call: the root is 0 and
        /// a node directly under the document is 1.
        /// </summary>
        public int Depth {
            get {
                int iDepth = 0;
                for(IHTMLNode itrParent = Parent; itrParent != null; itrParent=itrParent.Parent) {
                    iDepth++;
                }
                return iDepth;
            }
        }

        #region Properties
        /// <summary>
        /// The logical path from the model root to this node.
        /// Path sections are delimited by the path separator character.
        /// </summary>
        public string Path {
            get {
                return GetPath();
            }
        }

        /// <summary>
        /// True of the node can have children. False if it is just a text node.
        /// </summary>
        public bool IsBranch {
            get {
                return this._htmlElement != null && this._htmlElement.Structure == StructureType.TagOpen;
            }
        }

        /// <summary>
        /// Number of characters in the xml text value.
        /// </summary>
        public int ContentSize {
            // Non-zero only for text nodes; tags and the root report 0.
            get {
                if(this._htmlElement == null)
                    return 0;

                if(this._htmlElement.Structure != StructureType.Text)
                    return 0;

                return this._htmlElement.ContentSize;
            }
        }

        /// <summary>
        /// Number of childrent this node has
        /// </summary>
        public int ChildCount {
            // Reads the field rather than Children, so a node whose collection was never created
            // reports 0.
            get {
                if(this._nodesChildren == null)
                    return 0;

                return this._nodesChildren.Count;
            }
        }

        public bool HasChildren {
            get {
                if(this._nodesChildren == null)
                    return false;

                if(this._nodesChildren.Count == 0)
                    return false;

                return true;
            }
        }
        #endregion

        #region Imports / Exports
        /// <summary>
        /// The logical path from the model root to this node.
        /// Path sections are delimited by the path separator character.
        /// </summary>
        public string GetPath() {
            // Walks from this node up to the root and pushes the NameID of every open-tag node,
            // skipping the root and text nodes; popping the stack then gives root-first order. For
            // a chain A > B > C this gives "A/B/C", and a text node under C gets the same path as
            // C.
            StringBuilder hsb = new StringBuilder();

            Stack<TagID> stackPath = new Stack<TagID>();
            for(IHTMLNode itrPath = this; itrPath!=null; itrPath=itrPath.Parent) {
                if(this._IsBranch(itrPath.Element))
                    stackPath.Push(itrPath.Element.NameID);
            }

            while(stackPath.Count > 0) {
                if(hsb.Length > 0)
                    hsb.Append('/');

                hsb.Append(stackPath.Pop());
            }

            return hsb.ToString();
        }

        /// <summary>
        /// Resolves each segment with Children.FindFirst from this node downward and returns null
        /// as soon as a segment is not found. A node not attached under an HTMLDocument has no tag
        /// cache to parse with, so it returns itself unchanged.
        /// </summary>
        public IHTMLNode GotoPath(string strPath) {
            IHTMLNode htmlPath = this;

            HTMLDocument htmlDocoument = this.GetDocument();
            if(htmlDocoument != null) {
                var iarrPath = htmlDocoument.TagCache.ParsePath(strPath);
                foreach(TagID iValue in iarrPath) {
                    htmlPath = htmlPath.Children.FindFirst(iValue);
                    if(htmlPath == null) {
                        break;
                    }
                }
            }

            return htmlPath;
        }

        /// <summary>
        /// Like GotoPath, but each segment goes through Children.FindAdd, and the walk stops with
        /// null if that returns null; outside a document this node is returned unchanged.
        /// </summary>
        public IHTMLNode AddPath(string strPath) {
            IHTMLNode htmlPath = this;

            HTMLDocument htmlDocoument = this.GetDocument();
            if(htmlDocoument != null) {
                var iarrPath = htmlDocoument.TagCache.ParsePath(strPath);
                foreach(TagID iValue in iarrPath) {
                    htmlPath = htmlPath.Children.FindAdd(iValue);
                    if(htmlPath == null) {
                        break;
                    }
                }
            }

            return htmlPath;
        }

        /// <summary>
        /// Finds a paren in the tree.
        /// </summary>
        /// <param name="funcFilter">
        ///     Return true to indicate you have found the value.
        ///     Return false to indicate you haven't found the value and the search should continue.
        /// </param>
        /// <param name="bIncludeThis">
        ///     True if the search should start with this node, false if the seach should start with the parent of this node.
        /// </param>
        public IHTMLNode PathFind(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis) {
            // Searches upward, nearest first, and passes only open-tag nodes to the filter, so the
            // root and text nodes can never be returned.
            for(IHTMLNode hHode = bIncludeThis ? this : this.Parent; hHode != null; hHode = hHode.Parent) {
                if(this._IsBranch(hHode.Element) && funcFilter(hHode))
                    return hHode;
            }
            return null;
        }

        /// <summary>
        /// Deferred iterator: the parent chain is walked as the caller enumerates, so changes made
        /// to the tree in between are seen.
        /// </summary>
        public IEnumerable<IHTMLNode> PathIterate(bool bIncludeThis) {
            for(IHTMLNode treeLeaf = bIncludeThis ? this : this.Parent; treeLeaf != null; treeLeaf=treeLeaf.Parent) {
                if(this._IsBranch(treeLeaf.Element))
                    yield return treeLeaf;
            }
        }

        /// <summary>
        /// Same upward walk as the overload above, but only open-tag nodes accepted by the filter
        /// are yielded.
        /// </summary>
        public IEnumerable<IHTMLNode> PathIterate(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis) {
            for(IHTMLNode treeLeaf = bIncludeThis ? this : this.Parent; treeLeaf != null; treeLeaf=treeLeaf.Parent) {
                if(this._IsBranch(treeLeaf.Element) && funcFilter(treeLeaf))
                    yield return treeLeaf;
            }
        }
        #endregion

        #region Additional
        public HTMLNodeIterator CreateIterator() {
            return new HTMLNodeIterator(this);
        }
        #endregion

        #region Output
        /// <summary>
        /// The parser feeds its output to a document builder bound to this node, so the parsed
        /// snippet is added under this node.
        /// </summary>
        public void AddHTMLSnippet(string strSource) {
            HTMLParser hParser = new HTMLParser();
            HTMLDocumentBuilder hModelBuilder = new HTMLDocumentBuilder(this);
            hParser.ProcessSource(strSource, hModelBuilder);
        }

        /// <summary>
        /// An iterator rooted at this node pumps its content into a formatter that writes through a
        /// StringWriter into the builder; the builder is read once the writer has been closed.
        /// </summary>
        public string GetInnerHTML() {
            StringBuilder hBuilder = new StringBuilder();
            HTMLNodeIterator hIter = new HTMLNodeIterator(this);
            using(StringWriter hWriter = new StringWriter(hBuilder)) {
                HTMLFormatter hFormatter = new HTMLFormatter(hWriter);
                hIter.PumpProcessor(hFormatter, null);
            }
            return hBuilder.ToString();
        }
        #endregion

        #region Document
        /// <summary>
        /// Climbs parents until it reaches an HTMLDocument, starting with this node itself; a
        /// detached subtree gives null.
        /// </summary>
        public HTMLDocument GetDocument() {
            IHTMLNode hNode = this;
            while(hNode != null && !(hNode is HTMLDocument)) {
                hNode = hNode.Parent;
            }
            return hNode as HTMLDocument;
        }
        #endregion

        #region Object Overrides
        public override string ToString() {
            return this._htmlElement.ToString();
        }
        #endregion

        #region IModelNode_Int
        /// <summary>
        /// A node can have only one owner at a time, so moving it to another collection requires
        /// detaching it first.
        /// </summary>
        void IHTMLNode_Int.OwnerAttatch(HTMLNodeCollection nodeCollectionOwner) {
            if(this._nodeCollectionOwner != null)
                throw new ArgumentException("Node already has an owner.");

            this._nodeCollectionOwner = nodeCollectionOwner;
        }

        /// <summary>
        /// Only the collection that currently owns the node can detach it; any other collection
        /// throws and the owner stays unchanged.
        /// </summary>
        void IHTMLNode_Int.OwnerDetatch(HTMLNodeCollection nodeCollectionOwner) {
            if(Object.ReferenceEquals(nodeCollectionOwner, this._nodeCollectionOwner))
                this._nodeCollectionOwner = null;
            else
                throw new ArgumentException("Node can only be detached by owner.");
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Open tag only; unlike _IsContainer, a null element is excluded, which keeps the root out
        /// of paths and path searches.
        /// </summary>
        private bool _IsBranch(HTMLElement htmlElement) {
            return htmlElement != null && htmlElement.Structure == StructureType.TagOpen;
        }

        /// <summary>
        /// Open tag or the null-element root; decides whether Children creates a collection.
        /// </summary>
        private bool _IsContainer(HTMLElement htmlElement) {
            return htmlElement == null || htmlElement.Structure == StructureType.TagOpen;
        }
        #endregion
    }

    /// <summary>
    /// Root of the tree: it wraps no element and owns the metadata, the tag cache and the change
    /// events for every node under it.
    /// </summary>
    public class HTMLDocument : HTMLNode, IFactStore {
        private FactStore _factStore;
        private EnumCache<TagID> _tagIDCache; 

        #region Constructors
        public HTMLDocument()
            : base() {
        }
        #endregion

        #region Imports

        /// <summary>
        /// Associated additional meta data, such as css tags.
        /// </summary>
        public FactStore MetaData {
            get {
                // Created on first access; the removal handler and SetMergeMetaData check the
                // field directly so that they do not create it.
                return this._factStore ?? (this._factStore=new FactStore());
            }
        }

        public EnumCache<TagID> TagCache {
            get {
                // Created on first access with TagID.Unknown; GotoPath and AddPath use it to turn
                // path strings into TagID sequences.
                return this._tagIDCache ?? (this._tagIDCache=new EnumCache<TagID>(TagID.Unknown));
            }
        }
        #endregion

        #region Events
        private event NodeChangeEventCancellableDelegate<HTMLElement> _evntNodeAdding;
        private event NodeChangeEventDelegate<IHTMLNode> _evntNodeAdded;
        private event NodeChangeEventCancellableDelegate<IHTMLNode> _evntNodeRemoveing;
        private event NodeChangeEventDelegate<HTMLElement> _evntNodeRemoved;

        public event NodeChangeEventCancellableDelegate<HTMLElement> NodeAdding {
            add {
                this._evntNodeAdding += value;
            }
            remove {
                this._evntNodeAdding -= value;
            }
        }

        /// <summary>
        /// Returns true if a handler set Cancel; with no handlers subscribed it returns false, so
        /// the add goes ahead.
        /// </summary>
        protected internal virtual bool OnNodeAdding(HTMLNodeCollection nodeCollectionSender, HTMLElement htmlElement) {
            bool blnCancel = false;
            if(this._evntNodeAdding != null) {
                NodeChangeEventCancellableEventArgs<HTMLElement> hNodeAdding = new NodeChangeEventCancellableEventArgs<HTMLElement>(htmlElement);
                this._evntNodeAdding(nodeCollectionSender, hNodeAdding);
                blnCancel = hNodeAdding.Cancel;
            }
            return blnCancel;
        }

        public event NodeChangeEventDelegate<IHTMLNode> NodeAdded {
            add {
                this._evntNodeAdded += value;
            }
            remove {
                this._evntNodeAdded -= value;
            }
        }

        /// <summary>
        /// Raised after insertion with the index the node was placed at.
        /// </summary>
        protected internal virtual void OnNodeAdded(HTMLNodeCollection nodeCollectionSender, int intIndex, IHTMLNode htmlNode) {
            if(this._evntNodeAdded != null) {
                NodeChangeEventEventArgs<IHTMLNode> hNodeAdded = new NodeChangeEventEventArgs<IHTMLNode>(intIndex, htmlNode);
                this._evntNodeAdded(nodeCollectionSender, hNodeAdded);
            }
        }

        public event NodeChangeEventCancellableDelegate<IHTMLNode> NodeRemoveing {
            add {
                this._evntNodeRemoveing += value;
            }
            remove {
                this._evntNodeRemoveing -= value;
            }
        }

        /// <summary>
        /// Returns true if a handler set Cancel, which tells the caller to keep the node; with no
        /// handlers it is false.
        /// </summary>
        protected internal virtual bool OnNodeRemoveing(HTMLNodeCollection nodeCollectionSender, int intIndex, IHTMLNode htmlNode) {
            bool blnCancel = false;
            if(this._evntNodeRemoveing != null) {
                NodeChangeEventCancellableEventArgs<IHTMLNode> hNodeRemoving = new NodeChangeEventCancellableEventArgs<IHTMLNode>(intIndex, htmlNode);
                this._evntNodeRemoveing(nodeCollectionSender, hNodeRemoving);
                blnCancel = hNodeRemoving.Cancel;
            }
            return blnCancel;
        }

        public event NodeChangeEventDelegate<HTMLElement> NodeRemoved {
            add {
                this._evntNodeRemoved += value;
            }
            remove {
                this._evntNodeRemoved -= value;
            }
        }

        /// <summary>
        /// The removed element's facts are dropped from the metadata store before handlers run, so
        /// handlers no longer see them.
        /// </summary>
        protected internal virtual void OnNodeRemoved(HTMLNodeCollection nodeCollectionSender, HTMLElement htmlElement) {
            if(this._factStore != null)
                this._factStore.RemoveItem(htmlElement);

            if(this._evntNodeRemoved != null) {
                NodeChangeEventEventArgs<HTMLElement> hNodeRemoved = new NodeChangeEventEventArgs<HTMLElement>(htmlElement);
                this._evntNodeRemoved(nodeCollectionSender, hNodeRemoved);
            }
        }
        #endregion

        #region Internal

        /// <summary>
        /// Any facts already held are transferred into the incoming store, which then replaces the
        /// current one, so existing metadata is kept inside the new store.
        /// </summary>
        internal void SetMergeMetaData(FactStore factStore) {
            if(this._factStore != null) {
                this._factStore.TransferTo(factStore);
            }
            this._factStore = factStore;
        }
        #endregion
    }
}
