using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using DataCompare.Engine.Document.Interface;

namespace DataCompare.Engine.Contract
{

    /// <summary>
    /// Responsible for providing the applications licenses referencing the data and the view.
    /// </summary>
    public interface IDataCompareLicenseService : IService
    {

        /// <summary>
        /// Return a reference to the applications list of lisanses.
        /// </summary>
        IAppLicenseService AppLicenses { get; }

        /// <summary>
        /// The maximum number of rows that would be considered valid by the current application license level.
        /// </summary>
        int MaximumLitRows { get; }


        /// <summary>
        /// Is the view contextualy violating the license limitations.
        /// </summary>
        /// <param name="documentView">The view contexted that is been checked</param>
        /// <returns>true there is a violation</returns>
        bool IsOverRowLimit(IDataView documentView);

        /// <summary>
        /// Is the storage object contextualy violating the license limitations.
        /// </summary>
        /// <param name="sourceCheck">The storage object that is been checked.</param>
        /// <returns>true there is a violation</returns>
        bool IsOverRowLimit(ICellSource sourceCheck);
        /// <summary>
        /// Checks a bare row count against the licence limit; true means it is over the limit.
        /// </summary>
        bool IsOverRowLimit(int countTest);
    }
}
