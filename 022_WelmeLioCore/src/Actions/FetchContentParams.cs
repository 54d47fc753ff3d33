using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Actions
{

    //=============================================================================
    /// <summary>
    ///     Defines the <see cref="FetchContentParams" />
    /// </summary>
    public class FetchContentParams : IParameter
    {
        #region Methods

        /// <summary>
        ///     Gets or sets a value indicating whether IncludeHeaders
        /// </summary>
        public bool IncludeHeaders { get; set; }

        /// <summary>
        ///     Gets or sets the SourcePath
        /// </summary>
        public string SourcePath { get; set; }

        #endregion
    }

}
