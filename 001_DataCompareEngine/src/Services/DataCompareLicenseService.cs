/*
 * Decides whether a row count exceeds the lite-mode limit, asking the application license service
 * for the current mode. The view and cell-source overloads reduce to the row-count check and treat
 * null as within the limit. The application lifecycle hooks do nothing.
 */
using System;
using DataCompare.Engine.Contract;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataCompare.Engine.Services
{
    public class DataCompareLicenseService
        : IDataCompareLicenseService,
        IService,
        IScopeApplication
    {
        private IAppLicenseService _appLicenseService;

        /// <summary>
        /// Located on first use and kept afterwards, so the service locator must be able to supply
        /// IAppLicenseService by the time any row check runs.
        /// </summary>
        public IAppLicenseService AppLicenses
        {
            get
            {
                _appLicenseService ??=
                    ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
                return _appLicenseService;
            }
        }

        public int MaximumLitRows => MAX_LITE_ROWS;

        private const int MAX_LITE_ROWS = 2500;

        public bool IsOverRowLimit(DataCompare.Engine.Document.Interface.IDataView documentView)
        {
            if (documentView == null)
            {
                return false;
            }

            return IsOverRowLimit(documentView.DataView.Rows.Count);
        }

        public bool IsOverRowLimit(ICellSource sourceCheck)
        {
            if (sourceCheck == null)
            {
                return false;
            }

            return IsOverRowLimit(sourceCheck.Rows.Count);
        }

        /// <summary>
        /// Only Full mode lifts the limit; every other mode allows at most 2500 rows, so 2500
        /// passes and 2501 is over.
        /// </summary>
        public bool IsOverRowLimit(int countTest)
        {
            switch (AppLicenses.ApplicationMode)
            {
                case WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants.ApplicationMode.Full:
                    return false;
                default:
                    return countTest > MAX_LITE_ROWS;
            }
        }

        void IScopeApplication.InitialiseApplication()
        {
        }

        void IScopeApplication.StartApplication()
        {
        }

        void IScopeApplication.CloseApplication(Exception expError)
        {
        }
    }
}
