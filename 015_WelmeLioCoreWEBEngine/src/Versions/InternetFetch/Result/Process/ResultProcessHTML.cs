using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
// ReSharper disable CoVariantArrayConversion
   /// <summary>
   /// Provides the prepraed object for processing and routing the HTML that is recieved
   /// </summary>
   public abstract class ResultProcessHTML : ResultFetch,IHTMLProcessor
   {
      /// <summary>
      /// Holds the prepared HTML parser
      /// </summary>
      private HTMLParser _htmlParser;

      /// <summary>
      /// Called when the HTML is beginning to be parsed
      /// </summary>
      /// <param name="htmlParser">The parser that has begun processing</param>
      protected abstract void OnBegin(IHTMLParser htmlParser);
      /// <summary>
      /// Called when the HTML has ended being parsed
      /// </summary>
      /// <param name="htmlParser">The parser being queried</param>
      protected abstract void OnEnd(IHTMLParser htmlParser);
      /// <summary>
      /// Called when an open tag is encountered
      /// </summary>
      /// <param name="htmlParser">The parser that found the open tag</param>
      /// <param name="elementOpen">The element of the open tag</param>
      /// <param name="bSingle">True if this is a single tag, otherwise false</param>
      protected abstract void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);
      /// <summary>
      /// Called when a block of text has been found
      /// </summary>
      /// <param name="htmlParser">The parser processing the HTML</param>
      /// <param name="elementText">The text parsed</param>
      protected abstract void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);
      /// <summary>
      /// Called when a close tag is encountered
      /// </summary>
      /// <param name="htmlParser">The HTML parser doing the parsing</param>
      /// <param name="elementClose">The close element detail</param>
      protected abstract void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);
      /// <summary>
      /// Called when a found directive located
      /// </summary>
      /// <param name="htmlParser">The HTML parser doing the processing</param>
      /// <param name="elementText">The directive element that was found</param>
      protected abstract void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);
      /// <summary>
      /// Called when a comment element is found
      /// </summary>
      /// <param name="htmlParser">The HTML parser that found the comment</param>
      /// <param name="elementText">The element of the comment section</param>
      protected abstract void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);

      /// <summary>
      /// Called to start the processing of the resulting HTML data
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      protected ResultProcessHTML(IResourceReader resourceReader)
         : base(resourceReader)
      {
      }

      /// <summary>
      /// Called to create the parser needed to obtain the content
      /// </summary>
      /// <param name="resourceReader">The details about reading the source of the resource content</param>
      /// <returns>The parsing object</returns>
      public override ParserBase CreatePreferedParser(IResourceReaderBinary resourceReader)
      {
         // The parser type made here must match the cast in OnFetchProcess; any other parser type
         // makes processing skip silently.
         return new ParserPage(resourceReader);
      }

      /// <summary>
      /// Called to start the processing of the fetched content
      /// </summary>
      protected override void OnFetchInitialise()
      {
         // A fresh parser per fetch keeps state from an earlier fetch out of this one; it is set
         // before the base initialise in case the base starts work that needs it.
         _htmlParser     = new HTMLParser();
         base.OnFetchInitialise();
      }

      /// <summary>
      /// Called to process the resulting content
      /// </summary>
      /// <param name="taskMonitor">The task monitoring object</param>
      /// <param name="parser">The parsing object to use to decode the content</param>
      /// <param name="funcRunning">The controller to let the task know that we are still running, or to stop</param>
      protected override void OnFetchProcess(ISiteFetchTaskMonitor taskMonitor, ParserBase parser, System.Func<bool> funcRunning)
      {
         // A parser not of this type, such as one supplied from elsewhere, gives null here and the
         // content is left unprocessed without an error.
         var parserHTML = parser as ParserPage;

         if(parserHTML != null)
         {
            // Passes this object as the handler, so parser events reach the explicit interface
            // methods below and then the abstract overrides; funcRunning lets the parse stop early
            // when it returns false.
            _htmlParser.ProcessSource(parserHTML.TextStream, this, funcRunning);
         }
      }

      /// <summary>
      /// Called when the fetching request has completed so that any resources can be cleaned up
      /// </summary>
      protected override void OnFetchComplete()
      {
         // Released before the base completes so the parser and any source it holds can be
         // collected; OnFetchProcess must not run again after this until a new initialise.
         _htmlParser = null;

         base.OnFetchComplete();
      }

      //
      // IHTMLProcessor
      //

      /// <summary>
      /// Called when parsing has begun
      /// </summary>
      /// <param name="htmlParser">The parser that will be processing the results</param>
      void IHTMLProcessor.OnBegin(IHTMLParser htmlParser)
      {
         // The interface methods are implemented explicitly so callers outside the class cannot
         // raise parse events; each only forwards to the protected abstract member of the same
         // name.
         OnBegin(htmlParser);
      }

      /// <summary>
      /// Called when parsing has finished
      /// </summary>
      /// <param name="htmlParser">The parser that proceesed the results</param>
      void IHTMLProcessor.OnEnd(IHTMLParser htmlParser)
      {
         OnEnd(htmlParser);
      }

      /// <summary>
      /// Called when en element is found with an opening tag
      /// </summary>
      /// <param name="htmlParser">The parser object that found the tag</param>
      /// <param name="elementOpen">The element for the tag which was found</param>
      /// <param name="bSingle">True if this is a single tag, otherwise false if there is other tags to follow</param>
      void IHTMLProcessor.OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
      {
         // bSingle is passed through unchanged; a self-closed tag may then have no matching
         // OnCloseTag call.
         OnOpenTag(htmlParser, elementOpen, bSingle);
      }

      /// <summary>
      /// Called when a block of text has been found
      /// </summary>
      /// <param name="htmlParser">The HTML parser processing the data and found the text</param>
      /// <param name="elementText">The blocked text element which was found</param>
      void IHTMLProcessor.OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
      {
         OnTextBlock(htmlParser, elementText);
      }

      /// <summary>
      /// Called when a close tag is found
      /// </summary>
      /// <param name="htmlParser">The HTML parser object that is processing the data and found the close tag</param>
      /// <param name="elementClose">The close tag element that was found</param>
      void IHTMLProcessor.OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
      {
         OnCloseTag(htmlParser, elementClose);
      }

      /// <summary>
      /// Called when a directive is found
      /// </summary>
      /// <param name="htmlParser">The parser processing the directive</param>
      /// <param name="elementText">The directive element which was located</param>
      void IHTMLProcessor.OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
      {
         OnDirective(htmlParser, elementText);
      }

      /// <summary>
      /// Called when a comment is found
      /// </summary>
      /// <param name="htmlParser">The parser doing the parsing to find the comme</param>
      /// <param name="elementText">The comment element found</param>
      void IHTMLProcessor.OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
      {
         OnComment(htmlParser, elementText);
      }
   }
}
// ReSharper restore CoVariantArrayConversion
