/*
 * Watches an HTML document builder and its document to pick out content blocks. When a block
 * element's branch exits, each child that has children of its own, holds more than 90% of that
 * block's counted text and has at least one counted text run is flagged in the ContentNode fact
 * and collected. The size and count facts are looked up in the document metadata at BuildStarted
 * and dropped at BuildComplete, so ContentTextSize and ContentTextCount (which MetaContentSize
 * registers) must exist when a build starts. MakeContentDocument then places the collected nodes
 * into a new page.
 */
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Collections;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;


namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction
  {
  /// <summary>
  /// One analyser subscribes once in its constructor and serves repeated builds, since each
  /// BuildStarted resets its state.
  /// </summary>
  public class MetaContentAnalyser
    {

    private readonly HTMLDocument _htmlDocument;

    private readonly HTMLDocumentBuilder _htmlDocumentBuilder;

    /// <summary>
    /// Per-element text size and count; null outside a build or when the document has no such fact,
    /// which makes BranchExiting return early.
    /// </summary>
    private Fact<int> _factTextSize;

    private Fact<int> _factTextCount;

    /// <summary>
    /// Marks the elements chosen as content; registered again at the start of each build.
    /// </summary>
    private Fact<bool> _factContentNode;

    private int _intTotalTextSize;

    private IHTMLNode _nodeContent;

    /// <summary>
    /// Nodes chosen during the latest build, in the order their parent branches exit; cleared at
    /// the next BuildStarted.
    /// </summary>
    private readonly List<IHTMLNode> _lstContentNodes;

    public MetaContentAnalyser(HTMLDocumentBuilder htmlDocumentBuilder)
      {
      _htmlDocument = htmlDocumentBuilder.Document.GetDocument();
      _htmlDocumentBuilder = htmlDocumentBuilder;
      _htmlDocumentBuilder.BuildStarted += DocumentBuilder_BuildStarted;
      _htmlDocumentBuilder.BranchEntered += DocumentBuilder_BranchEntered;
      _htmlDocument.NodeAdding += Document_NodeAdding;
      _htmlDocument.NodeAdded += Document_NodeAdded;
      _htmlDocument.NodeRemoveing += Document_NodeRemoveing;
      _htmlDocument.NodeRemoved += Document_NodeRemoved;
      _htmlDocumentBuilder.BranchExiting += DocumentBuilder_BranchExiting;
      _htmlDocumentBuilder.BuildComplete += DocumentBuilder_BuildComplete;
      _nodeContent = null;
      _lstContentNodes = new List<IHTMLNode>();
      }

    /// <summary>
    /// Builds a fresh html/head/body document and wraps each collected node in its own
    /// grey-bordered div under body, in list order; with no collected nodes the body stays empty.
    /// </summary>
    public HTMLDocument MakeContentDocument()
      {
      HTMLDocument documentContent = new HTMLDocument();
      documentContent.AddHTMLSnippet("<html><head></head><body></body></html>");
      IHTMLNode nodeBody = documentContent.GotoPath("html/body");
      IHTMLNode nodeDiv;
      foreach (IHTMLNode nodeResult in _lstContentNodes)
        {
        nodeDiv = nodeBody.Children.Add(TagID.div);
        nodeDiv.BranchElement.ParsedParamters["style"] = @"background-color: #E6E6E6; border: 2px solid #C0C0C0; margin: 5px; padding: 5px;";
        nodeDiv.Children.AddGuest(nodeResult);
        }
      return documentContent;
      }

    private void DocumentBuilder_BuildStarted(object sender, Document.Events.NodeActionEventEventArgs<IHTMLNode> args)
      {
      _factTextSize = _htmlDocument.MetaData.Facts.Find<int>("ContentTextSize");
      _factTextCount = _htmlDocument.MetaData.Facts.Find<int>("ContentTextCount");
      _factContentNode = _htmlDocument.MetaData.Facts.Register<bool>("ContentNode"); ;
      _intTotalTextSize = 0;
      _lstContentNodes.Clear();
      }

    private void DocumentBuilder_BranchEntered(object sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeActionEventEventArgs<IHTMLNode> args)
      {
      }

    private void Document_NodeAdding(HTMLNodeCollection sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeChangeEventCancellableEventArgs<Elements.HTMLElement> args)
      {
      }

    /// <summary>
    /// Adds each added node's content size to a running total; zero and negative sizes are ignored.
    /// </summary>
    private void Document_NodeAdded(HTMLNodeCollection sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeChangeEventEventArgs<IHTMLNode> args)
      {
      int iSize = args.Item.ContentSize;
      if (iSize > 0)
        _intTotalTextSize += iSize;
      }

    private void Document_NodeRemoveing(HTMLNodeCollection sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeChangeEventCancellableEventArgs<IHTMLNode> args)
      {
      }

    private void Document_NodeRemoved(HTMLNodeCollection sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeChangeEventEventArgs<Elements.HTMLElement> args)
      {
      }

    private void DocumentBuilder_BranchExiting(object sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeActionEventEventArgs<IHTMLNode> args)
      {
      // Without both facts there is nothing to compare against, so the branch is not analysed.
      if ((_factTextSize == null) || (_factTextCount == null))
        return;

      if (MetaContentSize.BlockContainer(args.Item.Element))
        {
        float fTotalTextSize = 0;

        fTotalTextSize = _factTextSize[args.Item.Element];

        // A block with no counted text is skipped, which also keeps the ratio below from dividing
        // by zero.
        if (fTotalTextSize > 0)
          {
          float fTextSize = 0;
          int iTextCount = 0;
          float fSizeRatio = 0;
          foreach(IHTMLNode nodeResult in args.Item.Children)
            {
            // Only children with children of their own are candidates; leaf nodes are never
            // chosen.
            if (nodeResult.HasChildren)
              {
              fTextSize = _factTextSize[nodeResult.Element];
              iTextCount = _factTextCount[nodeResult.Element];
              // Example: a div with 1000 counted characters whose child section holds 950 gives
              // 0.95, so the section is chosen if it also has at least one counted text run; a
              // child holding 900 gives exactly 0.9 and is not chosen.
              fSizeRatio = fTextSize / fTotalTextSize;
              if  ((fSizeRatio > 0.9F) && (iTextCount > 0) )
                {
                _factContentNode[nodeResult.Element] = true;
                _lstContentNodes.Add(nodeResult);
                }
              }
            }

          }
        }
      }

    private void DocumentBuilder_BuildComplete(object sender, WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events.NodeActionEventEventArgs<IHTMLNode> args)
      {
      // Clearing the facts makes any BranchExiting outside a build return early; the collected
      // list is kept so MakeContentDocument still works after the build.
      _factTextSize = null;
      _factTextCount = null;
      _intTotalTextSize = 0;
      }
    }

  }
