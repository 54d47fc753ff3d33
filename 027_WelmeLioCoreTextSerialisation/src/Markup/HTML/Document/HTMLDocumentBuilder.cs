/*
 * Builds an HTMLNode tree from the callbacks an HTML parser raises, and hands each callback on
 * unchanged to an optional downstream processor. OnBegin empties the target and makes it the
 * current node. Open tags that have a close form make their new node the current node. A close tag
 * moves the current node to the parent of the node it matches. Text, directives and comments
 * become children of the current node. Calls must start with OnBegin: before it and after OnEnd
 * the current node is null, so tree building is skipped while forwarding still runs.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document
{
    public class HTMLDocumentBuilder : IHTMLProcessor
    {
        private readonly HTMLNode _nodeTarget;
        private readonly IHTMLProcessor _htmlProcessor;
        /// <summary>
        /// The node that receives new children. While it is null, every handler skips tree building
        /// and only forwards.
        /// </summary>
        private HTMLNode _nodeCurrent;

        /// <summary>
        /// With no downstream processor the builder only fills the tree, and Output returns null.
        /// </summary>
        public HTMLDocumentBuilder(HTMLNode nodeTarget)
        {
            _nodeTarget = nodeTarget;
            _htmlProcessor = null;
        }

        /// <summary>
        /// Chaining a downstream processor needs an HTMLDocument target. Each callback updates the
        /// tree here before it is forwarded.
        /// </summary>
        public HTMLDocumentBuilder(HTMLDocument nodeTarget, IHTMLProcessor htmlProcessor)
        {
            _nodeTarget = nodeTarget;
            _htmlProcessor = htmlProcessor;
        }

        public IHTMLProcessor Output
        {
            get { return _htmlProcessor; }
        }

        public HTMLNode Document
        {
            get { return _nodeTarget; }
        }

        private event NodeActionEventDelegate<IHTMLNode> _evntBuildStarted;
        public event NodeActionEventDelegate<IHTMLNode> BuildStarted
        {
            add { _evntBuildStarted += value; }
            remove { _evntBuildStarted -= value; }
        }
        protected virtual void OnBuildStarted(IHTMLNode htmlNode)
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot leave a null to invoke. The other raisers follow the same
            // pattern.
            var be = _evntBuildStarted;

            if (be != null)
            {
                be(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        private event NodeActionEventDelegate<IHTMLNode> _evntBranchEntered;
        public event NodeActionEventDelegate<IHTMLNode> BranchEntered
        {
            add { _evntBranchEntered += value; }
            remove { _evntBranchEntered -= value; }
        }
        protected virtual void OnBranchEntered(IHTMLNode htmlNode)
        {
            var be = _evntBranchEntered;

            if (be != null)
            {
                be(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        private event NodeActionEventDelegate<IHTMLNode> _evntBranchExiting;
        public event NodeActionEventDelegate<IHTMLNode> BranchExiting
        {
            add { _evntBranchExiting += value; }
            remove { _evntBranchExiting -= value; }
        }
        protected virtual void OnBranchExiting(HTMLNode htmlNode)
        {
            var be = _evntBranchExiting;

            if (be != null)
            {
                be(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        private event NodeActionEventDelegate<IHTMLNode> _evntBuildComplete;
        public event NodeActionEventDelegate<IHTMLNode> BuildComplete
        {
            add { _evntBuildComplete += value; }
            remove { _evntBuildComplete -= value; }
        }
        protected virtual void OnBuildComplete(HTMLNode htmlNode)
        {
            var be = _evntBuildComplete;

            if (be != null)
            {
                be(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            // When the target is attached to a document, the parser's metadata is passed to it
            // before the tree is rebuilt.
            var md = _nodeTarget.GetDocument();

            if (md != null)
            {
                md.SetMergeMetaData(htmlParser.MetaData);
            }

            // Clearing the children makes each parse replace the target's previous content rather
            // than append to it.
            _nodeTarget.Children.Clear();
            _nodeCurrent = _nodeTarget;

            OnBuildStarted(_nodeCurrent);

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnBegin(htmlParser);
            }
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            // This is the target only if every opened branch was closed. Otherwise the innermost
            // unclosed node is reported.
            OnBuildComplete(_nodeCurrent);
            _nodeCurrent = null;

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnEnd(htmlParser);
            }
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_nodeCurrent != null)
            {
                // If Add returns something that is not an HTMLNode, the element is still kept, but
                // no branch is entered for it.
                var htmlNode = _nodeCurrent.Children.Add(elementOpen) as HTMLNode;

                if ((htmlNode != null) && !bSingle)
                {
                    // A self-closed tag, or one whose NameID has no close form, stays a leaf, so
                    // the content after it goes to its parent.
                    if (Common.TagFormat.HasClose(elementOpen.NameID))
                    {
                        _nodeCurrent = htmlNode;
                        OnBranchEntered(_nodeCurrent);
                    }
                }
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_nodeCurrent != null)
            {
                _nodeCurrent.Children.Add(elementText);
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_nodeCurrent != null)
            {
                // The match is found by NameID. A close tag with no match changes nothing in the
                // tree but is still forwarded.
                var n = _nodeCurrent.PathFind(nd => (nd.Element.NameID == elementClose.NameID), true);

                if (n != null)
                {
                    n.CloseElement = elementClose;
                    // BranchExiting reports the current node, not the matched one. When the match
                    // lies higher up, for example </b> after <b><i>, the nodes in between are left
                    // without a CloseElement and get no exit event of their own.
                    OnBranchExiting(_nodeCurrent);
                    // If the matched node has no HTMLNode parent, the current node becomes null
                    // and tree building stops until the next OnBegin.
                    _nodeCurrent = n.Parent as HTMLNode;
                }
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_nodeCurrent != null)
            {
                // Directives are stored as plain leaf children, exactly like text blocks.
                _nodeCurrent.Children.Add(elementText);
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnDirective(htmlParser, elementText);
            }
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_nodeCurrent != null)
            {
                _nodeCurrent.Children.Add(elementText);
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnComment(htmlParser, elementText);
            }
        }
    }
}
