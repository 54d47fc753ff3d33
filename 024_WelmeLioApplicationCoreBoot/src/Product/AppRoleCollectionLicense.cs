/*
 * Sums up a group of licenses as the roles they grant and one overall mode. SetFromLicenses
 * rebuilds both from scratch on each call. IsFullFunctionality and ApplicationMode report the mode
 * it chose, which is None until the first call.
 */
using System.Collections.Generic;
using WelmeLio.ApplicationCore.Boot.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Interface;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Boot.Product.Version;
using WelmeLio.ApplicationCore.Boot.Product.Exceptions;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Encrypt;

namespace WelmeLio.ApplicationCore.Boot.Product
{
    internal class AppRoleCollectionLicense : AppRoleCollection
    {
        private SummaryMode _applicationMode = SummaryMode.None;

        internal bool IsFullFunctionality()
        {
            // Lite and None give false here.
            return _applicationMode == SummaryMode.Free || _applicationMode == SummaryMode.Evaluation || _applicationMode == SummaryMode.Full;
        }
        public SummaryMode ApplicationMode => _applicationMode;
        internal void SetFromLicenses(IEnumerable<License> enumLicense)
        {
            int intFreeLicenseCount = 0;
            int intLiteLicenseCount = 0;
            int intEvalLicenseCount = 0;
            int intFullLicenseCount = 0;

            _applicationMode = SummaryMode.None;
            Clear();
            // Only licenses whose status is SignedValid contribute. Every valid option role of
            // such a license is added to the set, including roles the switch does not count.
            foreach (License licIter in enumLicense)
            {
                if (licIter.Status == LicenseStatus.SignedValid)
                    foreach (ILicenseOption licenseOption in licIter.ValidOptionRoles)
                    {
                        switch (licenseOption.Role)
                        {
                            case License.ROLE_FREE:
                                ++intFreeLicenseCount;
                                break;
                            case License.ROLE_LITE:
                                ++intLiteLicenseCount;
                                break;
                            case License.ROLE_PRO_FULL:
                                // A PRO_FULL role without an expiry date counts as full, and one
                                // with an expiry date counts as evaluation.
                                if (licIter.DateExpires.HasValue == false)
                                    ++intFullLicenseCount;
                                else
                                    ++intEvalLicenseCount;
                                break;
                        }
                        Add(licenseOption);
                    }
            }
            // Later checks overwrite earlier ones, so their order sets the priority Full, then
            // Evaluation, then Free, then Lite. For example, one LITE role plus one expiring
            // PRO_FULL role gives Evaluation, and no counted role leaves None.
            if (intLiteLicenseCount > 0)
                _applicationMode = SummaryMode.Lite;
            if (intFreeLicenseCount > 0)
                _applicationMode = SummaryMode.Free;
            if (intEvalLicenseCount > 0)
                _applicationMode = SummaryMode.Evaluation;
            if (intFullLicenseCount > 0)
                _applicationMode = SummaryMode.Full;
        }
    }
}
