using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
// ReSharper disable CoVariantArrayConversion
   /// <summary>
   /// Provides the prepraed object for processing and routing the XML that is recieved
   /// </summary>
   public abstract class ResultProcessXML : ResultFetch,IXMLProcessor
   {
      /// <summary>
      /// Holds the prepared XML parser
      /// </summary>
      private XMLParser _xmlParser;

      /// <summary>
      /// Called when the XML is beginning to be parsed
      /// </summary>
      /// <param name="xmlParser">The parser that has begun processing</param>
      protected abstract void OnBegin(IXMLParser xmlParser);
      /// <summary>
      /// Called when the XML has ended being parsed
      /// </summary>
      /// <param name="xmlParser">The parser being queried</param>
      protected abstract void OnEnd(IXMLParser xmlParser);
      /// <summary>
      /// Called when an open tag is encountered
      /// </summary>
      /// <param name="xmlParser">The parser that found the open tag</param>
      /// <param name="elementOpen">The element of the open tag</param>
      /// <param name="bSingle">True if this is a single tag, otherwise false</param>
      protected abstract void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle);
      /// <summary>
      /// Called when a block of text has been found
      /// </summary>
      /// <param name="xmlParser">The parser processing the XML</param>
      /// <param name="elementText">The text parsed</param>
      protected abstract void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText);
      /// <summary>
      /// Called when a close tag is encountered
      /// </summary>
      /// <param name="xmlParser">The XML parser doing the parsing</param>
      /// <param name="elementClose">The close element detail</param>
      protected abstract void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose);
      /// <summary>
      /// Called when a found directive located
      /// </summary>
      /// <param name="xmlParser">The XML parser doing the processing</param>
      /// <param name="elementText">The directive element that was found</param>
      protected abstract void OnDirective(IXMLParser xmlParser, XMLElementText elementText);
      /// <summary>
      /// Called when a comment element is found
      /// </summary>
      /// <param name="xmlParser">The XML parser that found the comment</param>
      /// <param name="elementText">The element of the comment section</param>
      protected abstract void OnComment(IXMLParser xmlParser, XMLElementText elementText);

      /// <summary>
      /// Called to start the processing of the resulting XML data
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      protected ResultProcessXML(IResourceReader resourceReader)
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
         // Must stay a ParserText, since OnFetchProcess casts to it and ignores anything else.
         return new ParserText(resourceReader);
      }

      /// <summary>
      /// Called to start the processing of the fetched content
      /// </summary>
      protected override void OnFetchInitialise()
      {
         // Created per fetch and before the base initialise, so it exists when processing starts.
         _xmlParser = new XMLParser();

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
         // Any other parser type yields null and the content is skipped with no error raised.
         var parserXML = parser as ParserText;

         if(parserXML != null)
         {
            // This object is the handler, so events arrive through the explicit interface members
            // and go on to the abstract overrides; parsing stops once funcRunning returns false.
            _xmlParser.ProcessSource(parserXML.TextStream, this, funcRunning);
         }
      }

      /// <summary>
      /// Called when the fetching request has completed so that any resources can be cleaned up
      /// </summary>
      protected override void OnFetchComplete()
      {
         // Cleared before the base completes; a new initialise is needed before any further
         // processing.
         _xmlParser = null;

         base.OnFetchComplete();
      }

      //
      // IXMLProcessor
      //

      /// <summary>
      /// Called when parsing has begun
      /// </summary>
      /// <param name="xmlParser">The parser that will be processing the results</param>
      void IXMLProcessor.OnBegin(IXMLParser xmlParser)
      {
         // The explicit implementation hides the event methods from outside callers; each forwards
         // straight to its protected abstract counterpart.
         OnBegin(xmlParser);
      }

      /// <summary>
      /// Called when parsing has finished
      /// </summary>
      /// <param name="xmlParser">The parser that proceesed the results</param>
      void IXMLProcessor.OnEnd(IXMLParser xmlParser)
      {
         OnEnd(xmlParser);
      }

      /// <summary>
      /// Called when en element is found with an opening tag
      /// </summary>
      /// <param name="xmlParser">The parser object that found the tag</param>
      /// <param name="elementOpen">The element for the tag which was found</param>
      /// <param name="bSingle">True if this is a single tag, otherwise false if there is other tags to follow</param>
      void IXMLProcessor.OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle)
      {
         // bSingle goes through unchanged, so a self-closed tag may arrive with no close tag event
         // after it.
         OnOpenTag(xmlParser, elementOpen, bSingle);
      }

      /// <summary>
      /// Called when a block of text has been found
      /// </summary>
      /// <param name="xmlParser">The XML parser processing the data and found the text</param>
      /// <param name="elementText">The blocked text element which was found</param>
      void IXMLProcessor.OnTextBlock(IXMLParser xmlParser, XMLElementText elementText)
      {
         OnTextBlock(xmlParser, elementText);
      }

      /// <summary>
      /// Called when a close tag is found
      /// </summary>
      /// <param name="xmlParser">The XML parser object that is processing the data and found the close tag</param>
      /// <param name="elementClose">The close tag element that was found</param>
      void IXMLProcessor.OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose)
      {
         OnCloseTag(xmlParser, elementClose);
      }

      /// <summary>
      /// Called when a directive is found
      /// </summary>
      /// <param name="xmlParser">The parser processing the directive</param>
      /// <param name="elementText">The directive element which was located</param>
      void IXMLProcessor.OnDirective(IXMLParser xmlParser, XMLElementText elementText)
      {
         OnDirective(xmlParser, elementText);
      }

      /// <summary>
      /// Called when a comment is found
      /// </summary>
      /// <param name="xmlParser">The parser doing the parsing to find the comme</param>
      /// <param name="elementText">The comment element found</param>
      void IXMLProcessor.OnComment(IXMLParser xmlParser, XMLElementText elementText)
      {
         OnComment(xmlParser, elementText);
      }
   }
}
// ReSharper restore CoVariantArrayConversion
