/*
 * Declares the online service: version and license checks, license sync, evaluation license check
 * and fetch, and error report posting, each returning a response model.
 */
using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
	public interface IAppOnlineService : IService
	{
		VersionResponse CheckVersion(bool latestVersion);

		LicenseCheckResponse CheckLicense();

		LicenseSyncResponse SyncLicense();

		EvaluationCheckResponse CheckEvaluationLicense();

		EvaluationFetchResponse FetchEvaluationLicense();

		ErrorResponse PostError(ErrorReport errorReport, string strReplyEmail, string strAdditionalInfo);
	}
}
