/*
 * Rebuilds the inherited role set and an application mode from a list of licenses, taking only
 * licenses that are signed valid and whose validation status is Valid. Every option role of an
 * accepted license is added to the set. FREE, LITE and PRO_FULL options are also tallied, and the
 * tallies decide the mode once the loop ends.
 */
using System.Collections.Generic;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing
{
    internal class AppRoleCollectionLicense : AppRoleCollection
    {
        private ApplicationMode _applicationMode;

        private int _intFreeCount;
        private int _intLiteCount;
        private int _intEvalCount;
        private int _intProCount;

        internal bool IsFullFunctionality()
        {
            return _applicationMode == ApplicationMode.Evaluation || _applicationMode == ApplicationMode.Full;
        }

        public ApplicationMode ApplicationMode
        {
            get
            {
                return _applicationMode;
            }
        }

        /// <summary>
        /// Counts, mode and roles are reset first, so the result depends only on the licenses
        /// passed in, and an empty list leaves mode None with no roles.
        /// </summary>
        internal void SetFromLicenses(IEnumerable<License> enumLicense)
        {
            // Clear All The Info
            _intFreeCount = 0;
            _intLiteCount = 0;
            _intEvalCount = 0;
            _intProCount = 0;

            _applicationMode = Constants.ApplicationMode.None;

            Clear();

            foreach (License licLicense in enumLicense)
            {
                if (licLicense.Status == LicenseStatus.SignedValid && licLicense.ValidationStatus == Record.LicenseValidationStatus.Valid)
                {
                    foreach (var optOption in licLicense.ValidOptionRoles)
                    {
                        // The switch is case-sensitive although the role set is not, so "pro_full"
                        // is added as a role but never counted. A PRO_FULL option counts as
                        // evaluation when the license or the option has an expiry date, and as
                        // full otherwise.
                        switch (optOption.Role)
                        {
                            case "FREE": _intFreeCount++; break;
                            case "LITE": _intLiteCount++; break;
                            case "PRO_FULL": if (licLicense.DateExpires.HasValue || optOption.DateExpires.HasValue) { _intEvalCount++; } else { _intProCount++; } break;
                        }
                        Add(optOption);
                    }
                }
            }

            // Each later check overwrites the earlier ones, giving the order Full, Evaluation,
            // Lite, Free. One FREE option plus one expiring PRO_FULL option therefore ends as
            // Evaluation.
            if (_intFreeCount > 0)
            {
                _applicationMode = ApplicationMode.Free;
            }


            if (_intLiteCount > 0)
            {
                _applicationMode = ApplicationMode.Lite;
            }


            if (_intEvalCount > 0)
            {
                _applicationMode = ApplicationMode.Evaluation;
            }


            if (_intProCount > 0)
            {
                _applicationMode = ApplicationMode.Full;
            }
        }
    }
}
