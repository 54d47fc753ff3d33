using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
   /// <summary>
   /// Provides the prepraed object for processing and routing the HTML that is recieved
   /// </summary>
   public class ResultProcessHTMLList : ResultFetch
   {
      /// <summary>
      /// Holds the list of processors to use
      /// </summary>
      private readonly List<WEB.Markup.HTML.Interface.IHTMLProcessor> _listProcessors;

      /// <summary>
      /// Holds the prepared HTML parser
      /// </summary>
      private HTMLParser _htmlParser;

      /// <summary>
      /// Called to start the processing of the resulting HTML data
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      /// <remarks>Use the 'AddProcessor' method to add the list of HTML Processors to use to decode each channel</remarks>
      protected ResultProcessHTMLList(IResourceReader resourceReader)
         : base(resourceReader)
      {
         // Starts empty; with no processors added before the fetch runs, OnFetchProcess does
         // nothing.
         _listProcessors = new List<WEB.Markup.HTML.Interface.IHTMLProcessor>();
      }

      /// <summary>
      /// Called to start the processing of the resulting HTML data
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      /// <param name="enumProcessors">The list of HTML Processors to be used to then decode the content</param>
      protected ResultProcessHTMLList(IResourceReader resourceReader, IEnumerable<WEB.Markup.HTML.Interface.IHTMLProcessor> enumProcessors)
         : base(resourceReader)
      {
         // Copies the sequence, so later changes to the caller's collection are not seen; a null
         // sequence throws here.
         _listProcessors = new List<WEB.Markup.HTML.Interface.IHTMLProcessor>(enumProcessors);
      }

      /// <summary>
      /// Called to create the parser needed to obtain the content
      /// </summary>
      /// <param name="resourceReader">The details about reading the source of the resource content</param>
      /// <returns>The parsing object</returns>
      public override ParserBase CreatePreferedParser(IResourceReaderBinary resourceReader)
      {
         return new ParserPage(resourceReader);
      }

      /// <summary>
      /// Called to add an HTML processor to this list for processing any command content parsed
      /// </summary>
      /// <param name="htmlProcessor">The processor to be added to the end of the stack for processing</param>
      protected void AddProcessor(WEB.Markup.HTML.Interface.IHTMLProcessor htmlProcessor)
      {
         // Order of adding is the order held in the list handed to the parser.
         _listProcessors.Add(htmlProcessor);
      }

      /// <summary>
      /// Called to add a list of processors to be used in this object
      /// </summary>
      /// <param name="enumProcessors">The list of processors to be appended to the end of the stack to be used</param>
      protected void AddProcessors(IEnumerable<WEB.Markup.HTML.Interface.IHTMLProcessor> enumProcessors)
      {
         // A null sequence throws; items are appended after any already present.
         _listProcessors.AddRange(enumProcessors);
      }

      /// <summary>
      /// Called to start the processing of the fetched content
      /// </summary>
      protected override void OnFetchInitialise()
      {
         // A new parser for each fetch so nothing carries over between fetches.
         _htmlParser = new HTMLParser();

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
         ParserPage parserHTML = parser as ParserPage;

         // Skips parsing entirely when there are no processors or the parser is of another type,
         // so the stream is never read in either case.
         if(_listProcessors.Count > 0 && parserHTML != null)
         {
            // The same list is handed over, so processors added while parsing runs would change
            // what the parser iterates.
            _htmlParser.ProcessSource(parserHTML.TextStream, _listProcessors, funcRunning);
         }
      }

      /// <summary>
      /// Called when the fetching request has completed so that any resources can be cleaned up
      /// </summary>
      protected override void OnFetchComplete()
      {
         // Drops the parser before the base clean-up so a finished fetch holds no parsing state.
         _htmlParser = null;

         base.OnFetchComplete();
      }
   }
}
