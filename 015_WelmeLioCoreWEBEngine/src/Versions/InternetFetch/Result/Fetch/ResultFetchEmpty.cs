/*
 * Provides a concrete fetch result whose hooks do nothing. A fetch through it records only its
 * Started and Complete times.
 */
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using System;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    public class ResultFetchEmpty : ResultFetch
    {
        
        public ResultFetchEmpty(IResourceReader resourceReader) : base(resourceReader)
        {
        
        }


        protected override void OnFetchInitialise()
        {
            base.OnFetchInitialise();
        }



        /// <summary>
        /// Reads nothing, so the monitor, parser and running check go unused, and a null parser has
        /// no effect here.
        /// </summary>
        protected override void OnFetchProcess(ISiteFetchTaskMonitor taskMonitor, ParserBase parser, Func<bool> funcRunning)
        {}



        protected override void OnFetchComplete()
        {
            base.OnFetchComplete();
        }
        
    }
}
