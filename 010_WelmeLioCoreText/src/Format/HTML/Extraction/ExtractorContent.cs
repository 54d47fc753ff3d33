using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    // class ExtractorContent ========================================================
    public class ExtractorContent : IHTMLProcessor
    {
        // internal types -------------------------------------------------------
        private class TagEntry : IElementWrapper
        {
            // private ---------------------------------------------
            private readonly HTMLElement _htmlElement;
            private readonly bool        _bRelay;

            // constructors ----------------------------------------
            public TagEntry(HTMLElement htmlElement,
                                  bool  bRelay)
            {
               _htmlElement = htmlElement;
               _bRelay      = bRelay;
            }

            // properties ------------------------------------------
            public HTMLElement Element
            {
               get { return _htmlElement; }
            }
            public bool Relay
            {
               get { return _bRelay; }
            }
        }

        // private --------------------------------------------------------------
        private readonly IHTMLProcessor   _htmlProcessor;
        private Fact<int>                 _factTextSize;
        private Fact<bool>                _factContentNode;
        private Fact<int>                 _factHeaderCount;
        private Fact<int>                 _factSpecificCount;
        private Fact<int>                 _factImgCount;
        private Fact<float>               _factTextWeight;
        private bool                      _bHaveFacts;
        
        private const float BLOCK_WEIGHT = 0.2f;
        private bool                      _bBlockRelay;
        private HTMLElementOpen           _elementEmpty;
        private HTMLElementOpen           _elementFrame;
        private int                       _intBlockCount;
        private bool                      _bAddFrameing; 
        private readonly StackElement   _elementStack = new StackElement();
        private readonly StackOutput<TagEntry>  _blockStack   = new StackOutput<TagEntry>();
        
        private readonly string[] _allowedAttributes = {
            "href", "target", "border", "src", "align",
            "width", "height", "color", "size", "colspan", "rowspan"
        };

        // constructors ---------------------------------------------------------
        public ExtractorContent(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor;
        }
        public ExtractorContent(IEnumerable<IHTMLProcessor> enumProcessors)
        {
            _htmlProcessor = new ProcessorRelay(enumProcessors);
        }

        // properties -----------------------------------------------------------
        public IHTMLProcessor Output
        {
            get { return _htmlProcessor; }
        }
        public bool AddFrameing
        {
            get { return _bAddFrameing; }
            set { _bAddFrameing = value; }
        }

        // IHTMLProcessor -------------------------------------------------------
        public void OnBegin(IHTMLParser htmlParser)
        {
           if (_htmlProcessor == null)
           {
               return;
           }

           // The facts are looked up per parse; the text size, content node and text weight facts
           // are the ones checked below, and without all three the extractor stays silent for the
           // whole document.
           _factTextSize      = htmlParser.MetaData.Facts.Find<int>("ContentTextSize");
           _factContentNode   = htmlParser.MetaData.Facts.Find<bool>("ContentNode");
           _factHeaderCount   = htmlParser.MetaData.Facts.Find<int>("ContentHeaderCount");
           _factSpecificCount = htmlParser.MetaData.Facts.Find<int>("ContentSpecificCount");
           _factImgCount      = htmlParser.MetaData.Facts.Find<int>("ContentImgCount");
           _factTextWeight    = htmlParser.MetaData.Facts.Find<float>("ContentTextWeight");

           // Header, specific and image counts are not part of this check, yet ShouldIncludeBlock
           // indexes them, so they must also be present whenever the three checked facts are.
           _bHaveFacts = ((_factTextSize    != null)
                          && (_factContentNode != null)
                          && (_factTextWeight  != null));

           _elementStack.Clear();
           _blockStack.Clear();

           // The downstream OnBegin is reached only when a processor is set, so OnEnd, which
           // forwards whenever a processor is set, pairs with it.
           _htmlProcessor.OnBegin(htmlParser);
        }
        public void OnEnd(IHTMLParser htmlParser)
        {
            // When the facts were missing, OnBegin still began the downstream processor, so OnEnd
            // forwards and resets state whenever a processor is set.
            if (_htmlProcessor == null)
            {
                return;
            }

            _htmlProcessor.OnEnd(htmlParser);

            _elementStack.Clear();
            _blockStack.Clear();

            _factTextSize      = null;
            _factContentNode   = null;
            _factHeaderCount   = null;
            _factSpecificCount = null;
            _factImgCount      = null;
            _factTextWeight    = null;
            _bHaveFacts        = false;
            // The block count is reset so the next document again lets a leading header become its
            // first block and gets no divider before it.
            _intBlockCount     = 0;
        }
        public void OnOpenTag(IHTMLParser     htmlParser, 
                              HTMLElementOpen elementOpen, 
                              bool            bSingle)
        {
            if (!_bHaveFacts)
            {
                return;
            }
            if (!htmlParser.TagStack.Contains(TagID.body))
            {
                // we are not in the body yet
                return;
            }
            // Once an empty structure container is open, everything nested in it is skipped until
            // its close tag clears the marker.
            if (htmlParser.TagStack.Contains(_elementEmpty))
            {
                // we are enclosed by an empty blocked and are ignoring all elements
                return;
            }

            bool bRelayChange = false;
            bool bOutput      = false;

            if (MetaFilters.BlockContainerProcess(elementOpen))
            {
                // a structure element is where most content will be offloaded
                // the 'Push' can have two results : 
                // 1) we have identified this element as valid -> ShouldIncludeBlock returns true
                // 2) we are already within a valid element -> BlockRelay will already be true
                // either way, we will process and save this open tag 
                bool bOldRelay = _bBlockRelay;

                // Relay is recomputed for every structure container, so a nested container that
                // fails the test turns relay off inside an included parent.
                _bBlockRelay = ShouldIncludeBlock(elementOpen);

                _blockStack.Push(new TagEntry(elementOpen, _bBlockRelay));

                // Only a switch from off to on opens a frame; a switch from on to off is handled
                // by the matching close tag.
                if (bOldRelay != _bBlockRelay)
                {
                    bRelayChange = !bOldRelay;
                }
            }

            if (_bBlockRelay)
            {
                // we may already be containing a valid parent, but just in case
                if (IsEmptyContainer(elementOpen))
                {
                    // the tags in between blocks are immaterial
                    _elementEmpty = elementOpen;
                    bOutput       = false;
                }
                else
                {
                    // we allow specific non-structure elements along
                    bOutput = MetaFilters.ContentElement(elementOpen);
                }
            }

            // A frame opens only when relay turns on and no frame is open, so nested relaying
            // blocks share one frame.
            if (bRelayChange && _elementFrame == null)
            {
                // the block frameing starts in between elements
                _elementFrame = CreateOpenBlock();
                if (_elementFrame != null)
                {
                   _htmlProcessor.OnOpenTag(htmlParser, _elementFrame, _elementFrame.IsSingle);
                }

                // The count rises even when no frame element was emitted, so later blocks get a
                // divider and headers stop qualifying as first blocks.
                _intBlockCount++;
            }

            if (bOutput)
            {
                // Cleanup runs before the push so the tracked element and the forwarded element
                // have the same, possibly renamed, tag.
                elementOpen = CleanOpenElement(elementOpen);
                // Void tags are not tracked because no close tag will ever pop them.
                if (TagFormat.HasClose(elementOpen.NameID))
                {
                   _elementStack.Push(elementOpen);
                }

                _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }
        }

        public void OnTextBlock(IHTMLParser       htmlParser, 
                                HTMLElementText   elementText)
        {
            if (!_bHaveFacts)
            {
                return;
            }
            if (!_bBlockRelay)
            {
                return;
            }
            if (htmlParser.TagStack.Contains(_elementEmpty))
            {
                // we are enclosed by a blacked out element
                return;
            }
        
            if (!htmlParser.TagStack.ContainsAny(new[] { TagID.script,
                                                 TagID.style }))
            {
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
            }
        }
        public void OnCloseTag(IHTMLParser       htmlParser, 
                               HTMLElementClose  elementClose)
        {
            if (!_bHaveFacts)
            {
                return;
            }
            if (htmlParser.TagStack.Contains(_elementEmpty))
            {
                // we are enclosed by an empty element
                return;
            }

            bool bOutput      = false;
            bool bRelayChange = false;

            // The empty-container marker is cleared on any close reached here, including the close
            // of that container itself, since the containment test above no longer matches it.
            _elementEmpty = null;

            if (MetaFilters.BlockContainerProcess(elementClose))
            {
                // the logic for closing here mimics that of the open
                // essentially, if the element was the one that started block relay
                // it will be removed from the block stack which turns relay off
                bool bOldRelay = _bBlockRelay;
                // Unwinding by name also drops unclosed containers above the match, keeping the
                // block stack in step with the parser.
                _blockStack.PopUnwind(elementClose.NameID);
                // Relay after a close follows the innermost remaining block; an empty stack means
                // relay is off.
                _bBlockRelay = ((_blockStack.Count > 0)
                                && (_blockStack.LastElement.Relay == true));

                if (bOldRelay != _bBlockRelay)
                {
                    // Only an on-to-off switch marks the frame to be closed; off-to-on cannot
                    // happen on a close.
                    bRelayChange = bOldRelay;
                }
            }

            // The close that ends relay is still let through so the content tag closes inside the
            // frame before the frame closes.
            if ((_bBlockRelay || bRelayChange) && elementClose.OpenTag != null)
            {
                // because the content tags are filtered, its necessary to
                // maintain a 'parallel' stack for them. we know the structure tags
                // are universal, but the content ones can appear at any junction
                bOutput = _elementStack.Contains(el => el.ID == elementClose.OpenTag.ID);
            }

            if (bOutput)
            {
                // this selective output is where the magic happens. the block
                // stripping can occur anywhere provided the open and close
                // tag structure is maintained (the 'PopUnwind' accounts for this)
               elementClose = CleanCloseElement(elementClose);
               _htmlProcessor.OnCloseTag(htmlParser, elementClose);

               // The pop comes after output and uses the renamed tag, which matches the renamed
               // open pushed earlier.
               _elementStack.PopUnwind(elementClose.NameID);
            }

            if (bRelayChange)
            {
                // unlike the open block frame which is at the beginning of a sequence
                // of tags, the close block frame comes 'across' them
                HTMLElementClose closeBlock = CreateCloseBlock(_elementFrame);
                if (closeBlock != null)
                {
                   _htmlProcessor.OnCloseTag(htmlParser, closeBlock);
                }
                _elementFrame = null;
            }
        }
        public void OnDirective(IHTMLParser       htmlParser, 
                                HTMLElementText   elementText)
        {
        }
        public void OnComment(IHTMLParser       htmlParser, 
                              HTMLElementText   elementText)
        {
        }

        // private --------------------------------------------------------------
        private bool ShouldIncludeBlock(HTMLElementOpen elementOpen)
        {
            if (MetaFilters.BlockContaminator(elementOpen))
            {
                // this block might have a good number of text, but likely is dirty
                return false;
            }

            int     intTextSize;
            int     intSpecificCount;

            // Inside an included block a nested block must carry content and lie within four stack
            // levels of the outermost relaying block; e.g. with that block at index 2 and a count
            // of 6, 6 - 2 = 4 < 5 accepts it.
            if (_blockStack.Count(block => block.Relay) > 0)
            {
                // the first thing to check is if we are 'already' within
                // a block that is meant to be included
                // (That's a _lot_ of parantheses!)

                // if we are then there are a few things to consider

                // firstly, if new tag is carrying text then we don't want to
                // nest another inside another because its a lot of blocks

                // secondly, if this tag is really far 'off' from the last block
                // we don't want to nest the two blocks (which would yield an
                // extraordinarily large extraction window) so only add this node
                // as a block if its not over 4 nodes away (heuristical)

                intTextSize = _factTextSize[elementOpen];
                intSpecificCount = _factSpecificCount[elementOpen];

                if (((_factImgCount[elementOpen] == 1)
                     || (intTextSize             > 0)
                     || (intSpecificCount        > 0)))
                {
                    int intIndex = _blockStack.IndexOf(0, e => e.Relay);
                    return ((intIndex >= 0)
                            && (_blockStack.Count - intIndex) < 5);
                }
            }
            else
            {
                // Outside any relaying block, a node needs the content flag and a text weight
                // above 0.2 to start relay.
                if (_factContentNode[elementOpen]
                    && (_factTextWeight[elementOpen] > BLOCK_WEIGHT))
                {
                    // a node is a 'content' node if the tag has valid text size
                    // and is probably a structure node. we check the ratio
                    // of the node text over its size to avoid constructions
                    // that have little content but mostly collapsed text
                    // (for example, a element sitting next to an h1 that
                    // has a single word -- these would of course not have the
                    // same weight and be rejected here)
                    return true;
                }
                else if (_factHeaderCount[elementOpen] > 0)
                {
                    // even though the opening header may not be the correct piece
                    // the distance (heuristical) between this header and the
                    // following content may make it so that it should be included
                    // as a block to capture just a bit more (or alternatively
                    // and in the simplest case, to make it possible to construct
                    // a window with a title)
                    return (_intBlockCount == 0);
                }
            }

            return false;
        }
        // -------------------------------------------------------------
        private bool IsEmptyContainer(HTMLElementOpen elementOpen)
        {
            if (elementOpen == null)
            {
                return false;
            }

            // An empty container is a structure container whose counted text size is zero.
            return (MetaFilters.StructureContainer(elementOpen)
                    && (_factTextSize[elementOpen] == 0));
        }
        // -------------------------------------------------------------
        private HTMLElementOpen CleanOpenElement(HTMLElementOpen elementOpen)
        {
            HTMLElementOpen elementReturn = elementOpen;

            // Attributes are stripped in place on the incoming element before any rename, so the
            // renamed copy keeps only the allowed set.
            elementReturn.ParsedParameters
                         .RemoveExcept(_allowedAttributes);

            // Close tags are renamed by the same mapping below so forwarded pairs still match.
            switch (elementOpen.NameID)
            {
                case TagID.em:
                    elementReturn = elementOpen.Morph(TagID.i);
                    break;
                case TagID.strike:
                    elementReturn = elementOpen.Morph(TagID.s);
                    break;
                case TagID.strong:
                    elementReturn = elementOpen.Morph(TagID.b);
                    break;
            }

            return elementReturn;
        }
        // -------------------------------------------------------------
        private HTMLElementClose CleanCloseElement(HTMLElementClose elementClose)
        {
            HTMLElementClose elementReturn = elementClose;
            switch (elementClose.NameID)
            {
                case TagID.em:
                    elementReturn = elementClose.Morph(TagID.i);
                    break;
                case TagID.strike:
                    elementReturn = elementClose.Morph(TagID.s);
                    break;
                case TagID.strong:
                    elementReturn = elementClose.Morph(TagID.b);
                    break;
            }

            return elementReturn;
        }
        // -------------------------------------------------------------
        private HTMLElementOpen CreateOpenBlock()
        {
           HTMLElementOpen elementReturn = null;

           // With framing on, each block is wrapped in a styled div; without it, blocks after the
           // first are separated by a horizontal rule and the first gets nothing.
           if (_bAddFrameing)
           {
               elementReturn = new HTMLElementOpen(StructureType.TagOpen, TagID.div);

               elementReturn.ParsedParameters.SetValue("style", 
                               "border: 2px solid #A3A3CC; " +
                               "background: #F5F5FF; " +
                               "margin-bottom: 4px; " +
                               "padding: 4px;");
           }
           else if (_intBlockCount > 0)
           {
              elementReturn = new HTMLElementOpen(StructureType.TagSingle, TagID.hr);
           }

           return elementReturn;
        }
        // -------------------------------------------------------------
        private HTMLElementClose CreateCloseBlock(HTMLElementOpen elementOpen)
        {
            // A rule needs no close, so closes are made only for framing divs.
            if (!_bAddFrameing)
            {
                return null;
            }
            if (elementOpen == null)
            {
                return null;
            }

           return _elementFrame.CreateClose();
        }
    }
} // WelmeLio.Core.WEB.Markup.HTML.Extraction
