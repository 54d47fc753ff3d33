using System.Net;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Actions
{

    //=============================================================================
    /// <summary>
    ///     Defines the <see cref="FetchContentResult" />
    /// </summary>
    public class FetchContentResult : IResult
    {
        #region Methods

        /// <summary>
        ///     Gets or sets the Headers
        /// </summary>
        public WebHeaderCollection Headers { get; set; }

        /// <summary>
        ///     Gets or sets the SourcePath
        /// </summary>
        public string SourcePath { get; set; }

        /// <summary>
        ///     Gets or sets the SourceText
        /// </summary>
        public string SourceText { get; set; }

        #endregion
    }

}
