using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
   /// <summary>
   /// Provides the prepraed object for processing and routing the XML that is recieved
   /// </summary>
   public class ResultProcessXMLList : ResultFetch
   {
      /// <summary>
      /// Holds the list of processors to use
      /// </summary>
      private readonly List<IXMLProcessor> _listProcessors;

      /// <summary>
      /// Holds the prepared XML parser
      /// </summary>
      private XMLParser _xmlParser;

      /// <summary>
      /// Called to start the processing of the resulting XML data
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      /// <remarks>Use the 'AddProcessor' method to add the list of XML Processors to use to decode each channel</remarks>
      protected ResultProcessXMLList(IResourceReader resourceReader)
         : base(resourceReader)
      {
         // Empty until processors are added; while empty, processing is skipped.
         _listProcessors = new List<IXMLProcessor>();
      }

      /// <summary>
      /// Called to start the processing of the resulting XML data
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      /// <param name="enumProcessors">The list of XML Processors to be used to then decode the content</param>
      protected ResultProcessXMLList(IResourceReader resourceReader, IEnumerable<IXMLProcessor> enumProcessors)
         : base(resourceReader)
      {
         // Copies the given sequence; a null sequence throws.
         _listProcessors = new List<IXMLProcessor>(enumProcessors);
      }

      /// <summary>
      /// Called to add an XML processor to this list for processing any command content parsed
      /// </summary>
      /// <param name="xmlProcessor">The processor to be added to the end of the stack for processing</param>
      protected void AddProcessor(IXMLProcessor xmlProcessor)
      {
         // Appended to the end, which sets its place in the list passed to the parser.
         _listProcessors.Add(xmlProcessor);
      }

      /// <summary>
      /// Called to add a list of processors to be used in this object
      /// </summary>
      /// <param name="enumProcessors">The list of processors to be appended to the end of the stack to be used</param>
      protected void AddProcessors(IEnumerable<IXMLProcessor> enumProcessors)
      {
         // A null sequence throws; items follow those already held.
         _listProcessors.AddRange(enumProcessors);
      }

      /// <summary>
      /// Called to create the parser needed to obtain the content
      /// </summary>
      /// <param name="resourceReader">The details about reading the source of the resource content</param>
      /// <returns>The parsing object</returns>
      public override ParserBase CreatePreferedParser(IResourceReaderBinary resourceReader)
      {
         // Must match the ParserText cast in OnFetchProcess or nothing is parsed.
         return new ParserText(resourceReader);
      }

      /// <summary>
      /// Called to start the processing of the fetched content
      /// </summary>
      protected override void OnFetchInitialise()
      {
         // Fresh per fetch so no state is shared between fetches.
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
         ParserText parserXML = parser as ParserText;

         // With no processors or another parser type the stream is left unread and nothing is
         // reported.
         if(_listProcessors.Count > 0 && parserXML != null)
         {
            // The live list is passed, not a copy, so changes to it during parsing affect the
            // parse.
            _xmlParser.ProcessSource(parserXML.TextStream, _listProcessors, funcRunning);
         }
      }

      /// <summary>
      /// Called when the fetching request has completed so that any resources can be cleaned up
      /// </summary>
      protected override void OnFetchComplete()
      {
         // Releases the parser ahead of the base clean-up; another initialise is required before
         // processing again.
         _xmlParser = null;

         base.OnFetchComplete();
      }
   }
}
