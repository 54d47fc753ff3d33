using System;

namespace WelmeLio.Core.WEB.Direct.Action
{
    /// <summary>
    /// Carries the source path of a content request to the fetch step.
    /// </summary>
    public class FetchContentParams
    {
        /// <summary>
        /// gets and sets the source path for the target that needs 
        /// </summary>
        public String SourcePath { get; set; }

        public FetchContentParams()
        { }
    }

    /// <summary>
    /// Pairs the requested source path with the text fetched for it, so callers can tell which
    /// source the text came from.
    /// </summary>
    public class FetchContentResult
    {
        /// <summary>
        /// gets and sets the source path for the target that needs 
        /// </summary>
        public String SourcePath { get; set; }

        /// <summary>
        /// gets and sets the source text
        /// </summary>
        public String SourceText { get; set; }

        public FetchContentResult()
        { }
    }
}
