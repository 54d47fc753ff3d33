/*
 * Keeps a sorted in-memory list of licenses, mirrored by ".license" files in a "License" folder
 * under the owner's app data path. Construction creates the folder and loads the files. Adding
 * writes the file before inserting into the list, and removing deletes the file before dropping
 * the list entry; both then notify the owner. Lookups use binary search with License's default
 * ordering, so every insertion must keep the list sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.ApplicationCore.Common.Exceptions;
using WelmeLio.Core.Architecture.Logging;

namespace WelmeLio.ApplicationCore.Common.Product {
    public class LicenseCollection : IEnumerable<License> {
        #region Vars
        private readonly ExecutionContextCommon _eccOwner;
        private readonly List<License> _lstLicenses = new List<License>();
        private readonly string _strLicenseDirectory;
        #endregion

        #region Constructor
        /// <summary>
        /// Loading runs before any purge. The purge reads each file again, and with false it
        /// deletes only files that fail to load or load as null. Files that load but are for
        /// another product stay on disk.
        /// </summary>
        internal LicenseCollection(ExecutionContextCommon eccOwner) {
            int intBadFileCount = 0;
            int intValidCount = 0;
            int intImported = 0;

            _eccOwner = eccOwner;

            _strLicenseDirectory = _eccOwner.AppDataPath + Path.DirectorySeparatorChar + "License";
            Directory.CreateDirectory(_strLicenseDirectory);

            intImported = _Import(ref intValidCount, ref intBadFileCount);
            // A purge runs if any file was bad, or if some imported license is legal but not
            // signed-valid. For example, 4 imported with 3 signed-valid gives 4 > 3, so it purges
            // even with no bad files.
            if (intBadFileCount > 0 || intImported > intValidCount) {
                _Purge(false);
            }
        }
        #endregion

        #region Properties
        public int Count {
            get {
                return _lstLicenses.Count;
            }
        }

        public License this[int intIndex] {
            get {
                return _lstLicenses[intIndex];
            }
        }
        #endregion

        #region GetEnumerator()
        public IEnumerator<License> GetEnumerator() {
            return _lstLicenses.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _lstLicenses.GetEnumerator();
        }
        #endregion

        #region Internal
        /// <summary>
        /// Returns the first match in sort order that is signed and whose option roles overlap the
        /// required roles, so sort order decides which license counts as best. Returns null if none
        /// match.
        /// </summary>
        internal License FindBestLicense(AppRoleCollection rolesRequired) {
            for (int i = 0; i < _lstLicenses.Count; i++) {
                License licCheck = _lstLicenses[i];

                if (licCheck.IsSigned() && rolesRequired.HasAny(licCheck.ValidOptionRoles())) {
                    return licCheck;
                }
            }

            return null;
        }
        #endregion

        #region AddCertificate()
        /// <summary>
        /// A certificate that yields no license throws; otherwise the same checks as AddLicense
        /// apply.
        /// </summary>
        public License AddCertificate(string strCertificate) {
            License licImport = License.FromCertificate(strCertificate, true);
            if (licImport == null) {
                throw new LicenseException("The certificate could not be read.");
            }

            return AddLicense(licImport);
        }
        #endregion

        #region AddLicense()
        /// <summary>
        /// SaveAs runs before _Add, so if saving throws, the list and owner are untouched. A
        /// license equal to one already held is neither saved nor re-added, and the argument is
        /// still returned.
        /// </summary>
        public License AddLicense(License licAdd) {
            if (_IsLegal(licAdd) == false) {
                throw (new LicenseException
                            ("The license is for another product or the signature is invalid."));
            } else if (_IndexOf(licAdd) == -1) {
                licAdd.SaveAs(_MakeFileName(licAdd));
                _Add(licAdd);
                _eccOwner.OnLicensesChanged();
            }

            return licAdd;
        }
        #endregion

        #region RemoveLicense()
        /// <summary>
        /// The file path is rebuilt from the license's fields, so it must match the name used when
        /// the license was saved. A null or unknown license returns false.
        /// </summary>
        public bool RemoveLicense(License licRemove) {
            if (licRemove != null) {
                int intIndex = _IndexOf(licRemove);

                if (intIndex != -1) {
                    File.Delete(_MakeFileName(licRemove));
                    _lstLicenses.RemoveAt(intIndex);
                    _eccOwner.OnLicensesChanged();

                    return true;
                }
            }

            return false;
        }
        #endregion

        #region PurgeInvalid()
        /// <summary>
        /// Deletes files that are unreadable or not signed-valid for this product, and returns how
        /// many were deleted. The in-memory list is not changed.
        /// </summary>
        public int PurgeInvalid() {
            return _Purge(true);
        }
        #endregion

        #region Private
        /// <summary>
        /// The name joins the issue date (yyyy-MM-dd), the options list and the quantity with
        /// hyphens. Two licenses that share all three map to the same path.
        /// </summary>
        private string _MakeFileName(License licAdd) {
            StringBuilder sbFileName = new StringBuilder();

            sbFileName.Append(_strLicenseDirectory);
            sbFileName.Append(Path.DirectorySeparatorChar);
            sbFileName.Append(licAdd.DateIssued.ToString("yyyy-MM-dd"));
            sbFileName.Append("-");
            sbFileName.Append(licAdd.MakeOptionsList());
            sbFileName.Append("-");
            sbFileName.Append(licAdd.Quantity);
            sbFileName.Append(".license");

            return sbFileName.ToString();
        }

        /// <summary>
        /// A file counts as bad if loading throws, returns null or gives an illegal license. Legal
        /// ones are added and counted as imported, and also as valid when signed-valid.
        /// </summary>
        private int _Import(ref int intValidCount, ref int intBadFileCount) {
            int intImportedCount = 0;
            foreach (string strLicenseFile in Directory.GetFiles(_strLicenseDirectory, "*.license")) {
                bool bBadFile = true;

                try {
                    License licImport = License.FromFile(strLicenseFile);
                    if (licImport != null && _IsLegal(licImport)) {
                        _Add(licImport);
                        if (_IsValid(licImport)) {
                            intValidCount++;
                        }
                        intImportedCount++;
                        bBadFile = false;
                    }
                } catch (Exception e) {
                    Logging.WriteError("License importing '" + strLicenseFile + "'", e);
                }

                if (bBadFile) {
                    intBadFileCount++;
                }
            }

            return intImportedCount;
        }

        private int _Purge(bool bIncludeInvalid) {
            int intPurgeCount = 0;

            foreach (string strLicenseFile in Directory.GetFiles(_strLicenseDirectory, "*.license")) {
                bool bPurge = false;

                try {
                    License licCheck = License.FromFile(strLicenseFile);

                    if (licCheck == null) {
                        bPurge = true;
                    } else if (bIncludeInvalid) {
                        bPurge = !_IsValid(licCheck);
                    }
                } catch (Exception) {
                    bPurge = true;
                }

                if (bPurge) {
                    Logging.WriteInformation("License '" + strLicenseFile + "' is invlaid");
                    File.Delete(strLicenseFile);
                    intPurgeCount++;
                }
            }

            return intPurgeCount;
        }

        private int _IndexOf(License licAdd) {
            // BinarySearch returns a negative complement when there is no match; every negative
            // result maps to -1.
            int intIndex = _lstLicenses.BinarySearch(licAdd);

            if (intIndex < 0) {
                return -1;
            }

            return intIndex;
        }

        private bool _Add(License licAdd) {
            int intIndex = _lstLicenses.BinarySearch(licAdd);

            if (intIndex < 0) {
                // ~intIndex is the insertion point that keeps the list sorted. An equal entry is
                // left in place and false is returned.
                _lstLicenses.Insert(~intIndex, licAdd);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Valid is stricter than legal: the product code must match, ignoring case, and the status
        /// must be SignedValid.
        /// </summary>
        private bool _IsValid(License licAdd) {
            if (String.Compare(licAdd.ProductCode, _eccOwner.ProductCode, StringComparison.OrdinalIgnoreCase) != 0) {
                return false;
            }

            if (licAdd.Status == LicenseStatus.SignedValid) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Legal needs a matching product code, ignoring case, and the license must be either
        /// shipping or signed.
        /// </summary>
        private bool _IsLegal(License licAdd) {
            if (String.Compare(licAdd.ProductCode, _eccOwner.ProductCode, StringComparison.OrdinalIgnoreCase) != 0) {
                return false;
            }

            if (licAdd.IsShipping()) {
                return true;
            }

            if (licAdd.IsSigned()) {
                return true;
            }

            return false;
        }
        #endregion
    }
}
