/*
 * Defines the online calls of an application service. Fetching a license and checking the version
 * each have start, is-running and cancel members; each start takes a completion callback and
 * returns a tracker. PostError returns its ErrorResponse directly.
 */
using System;

using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Product.Descriptor.OnlineV1;

namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    public interface IAppOnlineService : IService
    {
        ITracker< ProLicenseResponse > StartFetchLicense( string          strEmailAddress, 
                                                          Action< ITracker< ProLicenseResponse > >
                                                                          actComplete );

        bool IsFetchingLicense();

        void CancelFetchLicense();

        ITracker< VersionResponse > StartVersionCheck( Action< ITracker< VersionResponse > > actComplete );

        bool IsCheckingVersion();

        void CancelVersionCheck();

        ErrorResponse PostError( ErrorReport errorReport,
                                 string      strReplyEmail,
                                 string      strAdditionalInfo );
    }
}
