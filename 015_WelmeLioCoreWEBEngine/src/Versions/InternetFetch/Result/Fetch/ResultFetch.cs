/*
 * Defines the base for fetch results, whose lifecycle runs in three internal steps:
 * _FetchInitialise, then _FetchProcess, then _FetchComplete. Each step calls a matching protected
 * hook that subclasses override. The first and last steps also stamp the inherited Started and
 * Complete times with local time.
 */
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using System;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    public abstract class ResultFetch : ResultBase
    {
        protected ResultFetch(IResourceReader resourceReader) : base(resourceReader)
        {}

        /// <summary>
        /// Returns null unless a subclass overrides it to build a parser from the binary reader.
        /// </summary>
        public virtual ParserBase CreatePreferedParser(IResourceReaderBinary resourceReader)
        {
            return null;
        }

        protected virtual void OnFetchInitialise()
        { }

        protected virtual void OnFetchProcess(ISiteFetchTaskMonitor taskMonitor, ParserBase parser, Func<bool> funcRunning)
        { }

        protected virtual void OnFetchComplete()
        { }

        internal void _FetchInitialise()
        {
            // Started is set before the hook runs, so an override already sees the start time.
            Started = DateTime.Now;

            OnFetchInitialise();
        }
        internal void _FetchProcess(ISiteFetchTaskMonitor taskMonitor, ParserBase parser, Func<bool> funcRunning)
        {
            OnFetchProcess(taskMonitor, parser, funcRunning);
        }
        internal void _FetchComplete()
        {
            // Complete is set before the hook runs, so an override can read the full
            // Started-to-Complete span.
            Complete = DateTime.Now;

            OnFetchComplete();
        }

    }

}
