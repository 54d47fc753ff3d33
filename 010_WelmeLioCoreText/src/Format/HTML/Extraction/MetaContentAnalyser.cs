/*
 * Finds the content-bearing blocks of an HTML document while it is being built, by listening to
 * events of an HTMLDocumentBuilder and of its root HTMLDocument. At BuildStarted it looks up the
 * text-size and text-count facts in the document's metadata and registers two facts of its own. As
 * each branch is exited, it marks and collects block containers whose text size and text count are
 * both above zero, and it keeps the body's text size. At BuildComplete it weights each collected
 * node by its share of the body text and drops its fact references, after which
 * MakeContentDocument copies the collected nodes into a new styled document.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Events;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Meta;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    public class MetaContentAnalyser : IDisposable
    {
        private bool _bDisposed;

        private HTMLDocument             _htmlDocument;
        private HTMLDocumentBuilder      _htmlDocumentBuilder;
        private Fact<int>                _factTextSize;
        private Fact<int>                _factTextCount;
        private Fact<bool>               _factContentNode;
        private Fact<float>              _factTextWeight;
        private Fact<int>                _factHeaderCount;
        private Fact<int>                _factSpecificCount;
        private Fact<int>                _factImgCount;
        /// <summary>
        /// Outlives the end of a build so MakeContentDocument can read it afterwards, and is
        /// emptied only when the next build starts.
        /// </summary>
        private readonly List<IHTMLNode> _lstContentNodes = new List<IHTMLNode>();
        private bool                     _bHaveFacts;
        private int                      _intTotalTextSize;

        /// <summary>
        /// Subscribing happens here, so the analyser must be created before the build begins to
        /// receive BuildStarted. If the builder's root is not an HTMLDocument, the as-cast gives
        /// null and the first subscription throws.
        /// </summary>
        public MetaContentAnalyser(HTMLDocumentBuilder htmlDocumentBuilder)
        {
            _htmlDocument        = htmlDocumentBuilder.Document.GetRoot() as HTMLDocument;
            _htmlDocumentBuilder = htmlDocumentBuilder;

            _htmlDocument.NodeAdding   += Document_NodeAdding;
            _htmlDocument.NodeAdded    += Document_NodeAdded;
            _htmlDocument.NodeRemoveing += Document_NodeRemoveing;
            _htmlDocument.NodeRemoved  += Document_NodeRemoved;

            _htmlDocumentBuilder.BuildStarted  += DocumentBuilder_BuildStarted;
            _htmlDocumentBuilder.BranchEntered += DocumentBuilder_BranchEntered;
            _htmlDocumentBuilder.BranchExiting += DocumentBuilder_BranchExiting;
            _htmlDocumentBuilder.BuildComplete += DocumentBuilder_BuildComplete;
        }

        #region IDisposable

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are removed only on an explicit Dispose. On the finalizer path (bDisposing
        /// false), the referenced objects may already have been finalized, so only the flag is set.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if(!_bDisposed)
            {
                if(bDisposing)
                {
                    if(_htmlDocument != null)
                    {
                        _htmlDocument.NodeAdding   -= Document_NodeAdding;
                        _htmlDocument.NodeAdded    -= Document_NodeAdded;
                        _htmlDocument.NodeRemoveing -= Document_NodeRemoveing;
                        _htmlDocument.NodeRemoved  -= Document_NodeRemoved;
                        _htmlDocument               = null;
                    }

                    if(_htmlDocumentBuilder != null)
                    {
                        _htmlDocumentBuilder.BuildStarted  -= DocumentBuilder_BuildStarted;
                        _htmlDocumentBuilder.BranchEntered -= DocumentBuilder_BranchEntered;
                        _htmlDocumentBuilder.BranchExiting -= DocumentBuilder_BranchExiting;
                        _htmlDocumentBuilder.BuildComplete -= DocumentBuilder_BuildComplete;
                        _htmlDocumentBuilder               = null;
                    }
                }
            }

            // The flag is set on both paths, so a second Dispose, or the finalizer after a
            // Dispose, does nothing.
            _bDisposed = true;
        }

        protected bool Disposed { get { return _bDisposed; } }

        protected void _CheckDisposed()
        {
            if(_bDisposed) { throw new ObjectDisposedException(this.GetType().FullName); }
        }

        ~MetaContentAnalyser()
        {
            DisposeObject(false);
        }

        #endregion

        /// <summary>
        /// Reads the node list left by the last build. Before any build, or after a build whose
        /// text facts were missing, the result holds only the structure and the style.
        /// </summary>
        public HTMLDocument MakeContentDocument()
        { 
            HTMLDocument htmlDocument     = new HTMLDocument();
            IHTMLNode    htmlNodeRiver    = htmlDocument.EnsureStructure();

            htmlDocument.AddBasicStyle();
 
            foreach(IHTMLNode htmlNodeContent in _lstContentNodes)
            {
                // Each collected node gets its own grey bordered div under body, in the order the
                // branches were exited, so an inner block is listed before the block that contains
                // it.
                IHTMLNode htmlNodeDiv = htmlNodeRiver.Children.Add(Constant.TagID.div, false);
                htmlNodeDiv.BranchElement.ParsedParameters["style"] = "background-color: #E6E6E6; border: 2px solid #C0C0C0; margin: 5px; padding: 5px;";

                htmlNodeDiv.Children.AddGuest(htmlNodeContent);
            }

            return htmlDocument;
        }

        private void DocumentBuilder_BuildStarted(object sender, NodeActionEventEventArgs<IHTMLNode> args)
        { 
            // Find looks up facts recorded by earlier processing. If text size or text count is
            // absent, _bHaveFacts stays false and BranchExiting collects nothing for this build.
            _factTextSize      = _htmlDocument.MetaData.Facts.Find<int>("ContentTextSize");
            _factTextCount     = _htmlDocument.MetaData.Facts.Find<int>("ContentTextCount");
            _factHeaderCount   = _htmlDocument.MetaData.Facts.Find<int>("ContentHeaderCount");
            _factSpecificCount = _htmlDocument.MetaData.Facts.Find<int>("ContentSpecificCount");
            _factImgCount      = _htmlDocument.MetaData.Facts.Find<int>("ContentImgCount");
            _bHaveFacts        = (_factTextSize != null) && (_factTextCount != null);

            // These two are registered rather than looked up because this class is the one that
            // writes them.
            _factContentNode   = _htmlDocument.MetaData.Facts.Register<bool>("ContentNode");
            _factTextWeight    = _htmlDocument.MetaData.Facts.Register<float>("ContentTextWeight");

            // Resetting here lets one analyser follow several builds in turn. Nodes from the
            // previous build are dropped only now.
            _intTotalTextSize   = 0;
            _lstContentNodes.Clear();
        }

        private void DocumentBuilder_BranchEntered(object sender, NodeActionEventEventArgs<IHTMLNode> args)
        { 
            // NADA
        }

        private void Document_NodeAdding(HTMLNodeCollection sender, NodeChangeEventCancellableEventArgs<HTMLElement> args)
        { 
            // NADA
        }

        private void Document_NodeAdded(HTMLNodeCollection sender, NodeChangeEventEventArgs<IHTMLNode> args)
        { 
            // NADA
        }

        private void Document_NodeRemoveing(HTMLNodeCollection sender, NodeChangeEventCancellableEventArgs<IHTMLNode> args)
        { 
            // NADA
        }

        private void Document_NodeRemoved(HTMLNodeCollection sender, NodeChangeEventEventArgs<HTMLElement> args)
        { 
            // NADA
        }

        private void DocumentBuilder_BranchExiting(object sender, NodeActionEventEventArgs<IHTMLNode> args)
        {
            if(_bHaveFacts)
            { 
                // Only open-tag branches are considered. Any other element gives null here and is
                // skipped, though the body check below still runs.
                HTMLElementOpen htmlOpen = args.Item.Element as HTMLElementOpen;

                if((htmlOpen != null) && MetaFilters.BlockContainer(htmlOpen))
                { 
                    int intTextCount = 0;
                    int intTextSize  = _factTextSize[htmlOpen]; 
                        intTextCount = _factTextCount[htmlOpen];
                        
                    // Both values must be positive. For example, a block with size 120 and count 0
                    // is neither marked nor collected.
                    if((intTextSize > 0) && (intTextCount > 0))
                    {
                        _factContentNode[htmlOpen] = true;
                        _lstContentNodes.Add(args.Item);
                    }
                }

                // The body's own text size becomes the total that BuildComplete divides by. If no
                // body branch is exited, the total stays 0 and no weights are written.
                if(args.Item.Element.NameID == Constant.TagID.body)
                { 
                    _intTotalTextSize = _factTextSize[args.Item.Element];
                }
            }
        }

        private void DocumentBuilder_BuildComplete(object sender, NodeActionEventEventArgs<IHTMLNode> args)
        { 
            if(_intTotalTextSize > 0)
            {
                int        intIndex  = 0;
                IHTMLNode  htmlNode;
                float      fltWeight = 0;

                // The total is raised to at least 500, which keeps weights small on short pages.
                // For example, a block of 150 in a body of 200 gets 150 / 500 = 0.3 rather than
                // 0.75.
                _intTotalTextSize = Math.Max(_intTotalTextSize, 500);

                for(; intIndex < _lstContentNodes.Count; intIndex++)
                { 
                    htmlNode                            = _lstContentNodes[intIndex];
                    // Float division gives the block's share. For example, a block of 1200 in a
                    // body of 3000 gets 0.4.
                    fltWeight                           = _factTextSize[htmlNode.Element] / (float)_intTotalTextSize;
                    _factTextWeight[htmlNode.Element]   = fltWeight;
                }
            }

            // All per-build state is cleared, so a later build starts fresh. The content node list
            // is cleared when the next build starts.
            _factTextSize      = null;
            _factTextCount     = null;
            _factContentNode   = null;
            _factTextWeight    = null;
            _factHeaderCount   = null;
            _factImgCount      = null;
            _factSpecificCount = null;
            // With _bHaveFacts false and the facts null, any BranchExiting that arrives outside a
            // build does nothing until the next BuildStarted looks the facts up again.
            _bHaveFacts        = false;
            _intTotalTextSize  = 0;
        }
    }
}
