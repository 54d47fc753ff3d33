/*
 * Walks the descendants of one root node depth first and emits a flat stream of elements in tree
 * order. After the children of every branch it enters, the stream holds a closing element.
 * Elements() keeps its own parent and position stacks for the walk. The shared tag stack and
 * element count show progress to processors, which receive this iterator as their
 * IHTMLParserDocument. Optional filters decide for each node whether it is emitted and whether its
 * subtree is entered, and PumpProcessor dispatches each element by StructureType between OnBegin
 * and OnEnd.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
    using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;

    public class HTMLNodeIterator : IHTMLParserDocument
    {
        // ====================================================================================================
        private readonly HTMLNode                       _nodeRoot;

        private readonly HTMLDocument                   _htmlDocument;
        /// <summary>
        /// Mirrors the open tags currently entered. An open tag is pushed just before it is yielded
        /// and unwound just after its close is yielded, so a processor sees the tag on the stack
        /// during both callbacks.
        /// </summary>
        private readonly StackElement                   _tagStack;

        /// <summary>
        /// Counts yielded elements, generated closes included. It increments only when the consumer
        /// resumes, so during a callback it still holds the count of earlier elements.
        /// </summary>
        private Int32                                   _intElementCount;

        /// <summary>
        /// Stays null until the first AddFilter, and null means every node is accepted.
        /// </summary>
        private List<IIteratorNodeFilter>               _lstNodeFilters;

        // ====================================================================================================
        public HTMLNodeIterator(HTMLNode nodeRoot)
        {
            _nodeRoot = nodeRoot;

            // The document is captured once here, and MetaData reads through it.
            _htmlDocument = _nodeRoot.GetDocument();
            _tagStack = new StackElement();
        }

        // ====================================================================================================
        #region ACCESSORS

        // ----------------------------------------------------------------------------------------------------
        public IHTMLNode SourceNode
        {
            get
            {
                return (_nodeRoot);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public HTMLDocument SourceDocument
        {
            get
            {
                return (_htmlDocument);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public Int32 ElementCount
        {
            get
            {
                return (_intElementCount);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public IElementStack TagStack
        {
            get
            {
                return (_tagStack);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public FactStore MetaData
        {
            get
            {
                return (_htmlDocument.MetaData);
            }
        }

        // ====================================================================================================
        #endregion
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public IEnumerable<HTMLElement> Elements()
        {
            // The root itself is never yielded, only its descendants. This is an iterator block,
            // so the tag stack and count are reset on the first MoveNext, not when Elements() is
            // called.
            Int32 intIndex = 0;

            IHTMLNode nodeParent = _nodeRoot;

            // These two stacks move in step. Entering a branch pushes the parent it came from and
            // its index there, so popping both resumes the walk at the branch's position.
            Stack<IHTMLNode> stkParents = new Stack<IHTMLNode>();
            Stack<Int32> stkPosition = new Stack<Int32>();

            _tagStack.Clear();
            _intElementCount = 0;

            while (intIndex < nodeParent.ChildCount)
            {
                IHTMLNode nodeCurrent = nodeParent.Children[intIndex];
                HTMLElement elementProcess = nodeCurrent.Element;

                Boolean bAcceptNode = FilterNode(nodeCurrent);

                if (bAcceptNode)
                {
                    PreProcessElement(elementProcess);

                    yield return (elementProcess);

                    _intElementCount++;
                }

                // A branch is entered only if it was accepted and TagFormat says its tag takes a
                // close. A rejected node's children are skipped along with it.
                if ((bAcceptNode) &&
                    (nodeCurrent.IsBranch) &&
                    (TagFormat.HasClose(elementProcess.NameID)))
                {
                    stkParents.Push(nodeParent);
                    stkPosition.Push(intIndex);

                    nodeParent = nodeCurrent;

                    // Set to -1 so that the trailing intIndex++ lands on child 0. A branch with no
                    // children gets 0 instead, which trips the unwind loop at once (0 >= 0 - 1),
                    // so its close is yielded right after its open.
                    intIndex = (nodeCurrent.HasChildren) ? (-1) : (0);
                }

                {
                    // Unwinds while the index is at the last child, or past an empty branch, and a
                    // parent remains, yielding one close per finished level. For root > div > [p,
                    // span]: after span, at index 1 of 2, div's close is yielded and the walk
                    // resumes at div's index in root. The root is never closed because its level
                    // has no saved parent.
                    while ((intIndex >= (nodeParent.ChildCount - 1)) &&
                           (stkParents.Count > 0))
                    {
                        HTMLElementOpen elementOpen = nodeParent.BranchElement;

                        if (elementOpen != null)
                        {
                            // A stored close element is used when present. Otherwise CreateClose
                            // builds one linked to the open tag, so PostProcessElement can unwind
                            // the tag stack. A level whose BranchElement is null yields no close
                            // but is still popped.
                            elementProcess = nodeParent.CloseElement ?? elementOpen.CreateClose();

                            yield return (elementProcess);

                            _intElementCount++;

                            PostProcessElement(elementProcess);
                        }

                        nodeParent = stkParents.Pop();

                        intIndex = stkPosition.Pop();
                    }
                }

                intIndex++;
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public void PumpProcessor(IHTMLProcessor htmlProcessor, Func<Boolean> funcRunning)
        {
            // OnBegin and OnEnd bracket the walk, and OnEnd runs even when funcRunning stops it
            // early.
            htmlProcessor.OnBegin(this);

            foreach (HTMLElement htmlElement in Elements())
            {
                // Checked after an element is produced and before it is dispatched, so a false
                // result drops that element. A null funcRunning runs the walk to the end.
                if ((funcRunning != null) &&
                    (!funcRunning()))
                    break;

                // Each element is cast according to its structure type: open and single tags to
                // HTMLElementOpen, closes to HTMLElementClose, and text, Xml, directive and
                // comment elements to HTMLElementText. Any other structure type gets no callback.
                switch (htmlElement.Structure)
                {
                    case StructureType.TagOpen:
                        htmlProcessor.OnOpenTag(this, (HTMLElementOpen)htmlElement, false);
                        break;

                    case StructureType.TagSingle:
                        htmlProcessor.OnOpenTag(this, (HTMLElementOpen)htmlElement, true);
                        break;

                    case StructureType.TagClose:
                        htmlProcessor.OnCloseTag(this, (HTMLElementClose)htmlElement);
                        break;

                    case StructureType.Text:
                        htmlProcessor.OnTextBlock(this, (HTMLElementText)htmlElement);
                        break;

                    case StructureType.Xml:
                    case StructureType.Directive:
                        htmlProcessor.OnDirective(this, (HTMLElementText)htmlElement);
                        break;

                    case StructureType.Comment:
                        htmlProcessor.OnComment(this, (HTMLElementText)htmlElement);
                        break;
                }
            }

            htmlProcessor.OnEnd(this);
        }

        // ----------------------------------------------------------------------------------------------------
        public void PumpProcessor(IEnumerable<IHTMLProcessor> enumProcessors, Func<Boolean> funcRunning)
        {
            // Passes the processors as one ProcessorRelay, so the tree is walked only once.
            PumpProcessor(new ProcessorRelay(enumProcessors), funcRunning);
        }

        // ----------------------------------------------------------------------------------------------------
        public void AddFilter(IIteratorNodeFilter nodeFilter)
        {
            // Filters accumulate, and a node must pass every one of them.
            if (_lstNodeFilters == null)
                _lstNodeFilters = new List<IIteratorNodeFilter>();

            _lstNodeFilters.Add(nodeFilter);
        }

        public void ResetFilters()
        {
            // The list is cleared rather than set to null. An empty list still accepts every node
            // because All is true on an empty sequence.
            if (_lstNodeFilters != null)
                _lstNodeFilters.Clear();
        }

        // ====================================================================================================
        #endregion
        #region PROTECTED

        // ----------------------------------------------------------------------------------------------------
        protected void PreProcessElement(HTMLElement elementProcess)
        {
            // Only open elements whose tag TagFormat says takes a close are pushed. Tags reported
            // as having no close never reach the stack, so no close is expected to pop them.
            if ((elementProcess is HTMLElementOpen) &&
                (TagFormat.HasClose(elementProcess.NameID)))
            {
                _tagStack.Push(elementProcess);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        protected void PostProcessElement(HTMLElement elementProcess)
        {
            var elementClose = elementProcess as HTMLElementClose;

            // A close with no linked open tag leaves the stack unchanged. PopUnwind is given the
            // tag ID, not the element instance.
            if ((elementClose != null) &&
                (elementClose.HasOpenTag()))
            {
                _tagStack.PopUnwind(elementClose.NameID);
            }
        }

        // ====================================================================================================
        #endregion
        #region PRIVATE

        // ----------------------------------------------------------------------------------------------------
        private Boolean FilterNode(IHTMLNode htmlNode)
        {
            if (_lstNodeFilters == null)
                return (true);

            // Accepts the node only if every filter accepts it, and All stops at the first
            // rejection.
            return (_lstNodeFilters.All(nodeFilter => nodeFilter.FilterNode(htmlNode)));
        }

        // ====================================================================================================
        #endregion
    }
}
