/*
 * Keeps an in-memory list of licenses that mirrors the *.license files in the owner service's
 * license directory. Load clears and rebuilds the list from those files. During that rebuild it
 * deletes files that cannot be parsed, files the token collection marks Invalid and files whose
 * name matches neither naming scheme. AddLicense and AddCertificate write a file before inserting,
 * and RemoveLicense deletes the matching files before removing the entry. The list stays sorted by
 * License.CompareTo, which BinarySearch and MostValid depend on. Changes raise CollectionChanged
 * with the affected index and call the service's OnLicensesChanged.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Product.Exceptions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Record;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing
{
    /// <summary>
    /// The list is only written by Load, AddLicense and RemoveLicense; _syncLoad guards the file
    /// import and purge loops but not the list operations in AddLicense or RemoveLicense.
    /// </summary>
    public class LicenseCollection : IObservableCollectionIndexed<License>
    {
        private readonly object _syncLoad = new object();

        private readonly AppLicenseService _licenseService;
        private readonly string _strLicenseDirectory;
        private readonly List<License> _lstLicenses = new List<License>();
        /// <summary>
        /// CreateDirectory does nothing when the directory already exists, so later
        /// Directory.GetFiles calls find it in place.
        /// </summary>
        internal LicenseCollection(AppLicenseService eccOwner)
        {
            _licenseService = eccOwner;
            _strLicenseDirectory = _licenseService.LicensePath;

            Directory.CreateDirectory(_strLicenseDirectory);
        }

        public int Count { get { return _lstLicenses.Count; } }
        public License this[int intIndex] { get { return _lstLicenses[intIndex]; } }
        public IEnumerator<License> GetEnumerator()
        {
            return _lstLicenses.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lstLicenses.GetEnumerator();
        }

        /// <summary>
        /// Public check against the owner's exact product code and SignedValid status. Unlike
        /// _IsValid, it ignores ValidationStatus.
        /// </summary>
        public bool IsValid(License licAdd)
        {
            if (string.Compare(licAdd.ProductCode, _licenseService.ProductCode, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            if (licAdd.Status == LicenseStatus.SignedValid)
            {
                return true;
            }

            return false;
        }

        // observable collection members
        private event CollectionChangeEventIndexedDelegate<License> _evntCollectionChanged;
        public event CollectionChangeEventIndexedDelegate<License> CollectionChanged
        {
            add
            {
                _evntCollectionChanged += value;
            }
            remove
            {
                _evntCollectionChanged -= value;
            }
        }
        // end: observable collection members
        protected virtual void OnCollectionChanged(
            CollectionChangeAction changeAction,
            int intIndex)
        {
            if (_evntCollectionChanged != null)
            {
                CollectionChangeEventIndexedEventArgs<License> iargChange =
                    new CollectionChangeEventIndexedEventArgs<License>(changeAction, intIndex);

                _evntCollectionChanged(this, iargChange);
            }
        }

        /// <summary>
        /// Returns how much the number of valid licenses changed across the reload, and the result
        /// can be negative. With 2 valid before and 3 after, it returns 1.
        /// </summary>
        internal int Load(ExecutionTokenCollection tokenCollection)
        {
            int iInitialCount = _lstLicenses.Count(_IsValid);

            _ImportLicenseFiles(tokenCollection);

            int iDifferenceCount =
                _lstLicenses.Count(_IsValid) - iInitialCount;

            return iDifferenceCount;
        }

        /// <summary>
        /// The list is sorted best first, so this returns the highest-ranked valid license with any
        /// required role among its valid options, or null.
        /// </summary>
        internal License FindBestLicense(AppRoleCollection rolesRequired)
        {
            for (int i = 0; i < _lstLicenses.Count; ++i)
            {
                License lic = _lstLicenses[i];
                if (_IsValid(lic))
                {
                    if (rolesRequired.HasAny(lic.ValidOptionRoles))
                    {
                        return lic;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The certificate is always treated as Base64, though FromCertificate falls back to plain
        /// XML when decoding fails.
        /// </summary>
        public int AddCertificate(string strCertificate)
        {
            License licAdd = License.FromCertificate(strCertificate, true);
            if (licAdd == null)
            {
                throw new LicenseException("The certificate could not be read.");
            }

            return AddLicense(licAdd);
        }

        /// <summary>
        /// Throws for licenses that _IsLegal rejects. When an equal-ranked license is already
        /// present, its index is returned and nothing is saved. Otherwise the file is written first
        /// and the license inserted after. Any exception from saving, inserting or notifying is
        /// logged rather than rethrown; a failed save returns -1 and leaves the list unchanged.
        /// </summary>
        public int AddLicense(License licAdd)
        {
            if (!_IsLegal(licAdd))
            {
                throw new LicenseException("The license is for another product or the signature is invalid.");
            }

            int iReturn = _IndexOf(licAdd);
            if (iReturn == -1)
            {
                String strFileName = _MakeFileName(licAdd);
                try
                {
                    // save it
                    licAdd.SaveAs(strFileName);
                    iReturn = _Add(licAdd, false);

                    this.OnCollectionChanged(
                        CollectionChangeAction.Added,
                        iReturn);

                    _licenseService.OnLicensesChanged();
                }
                catch (Exception exCaught)
                {
                    AppLog.Output.WriteError("Saving '" + strFileName + "'", "Product License", exCaught);
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Subscribers see Removing with the index before the change and Removed with the same
        /// index after it. Files are purged by ID, so every file whose license shares the ID goes,
        /// which for shipping licenses means every file with an empty ID.
        /// </summary>
        public bool RemoveLicense(License licRemove)
        {
            if (licRemove != null)
            {
                int iIndex = _IndexOf(licRemove);
                if (iIndex != -1)
                {
                    this.OnCollectionChanged(CollectionChangeAction.Removing, iIndex);
                    _PurgeLicenseFiles(lic => lic.ID == licRemove.ID);
                    _lstLicenses.RemoveAt(iIndex);
                    this.OnCollectionChanged(CollectionChangeAction.Removed, iIndex);
                    _licenseService.OnLicensesChanged();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first entry ranks highest under CompareTo; returns null when the list is empty.
        /// </summary>
        public License MostValid()
        {
            return _lstLicenses.FirstOrDefault();
        }

        public IEnumerable<License> FullLicenses()
        {
            return _lstLicenses.Where(lic => !lic.IsShipping());
        }

        public bool HaveFullLicenses()
        {
            return _lstLicenses.Any(lic => !lic.IsShipping());
        }

        /// <summary>
        /// Finds licenses whose signature checks out but which the token collection did not mark
        /// Valid.
        /// </summary>
        public bool HaveInvalidLicenses()
        {
            return _lstLicenses.Any(_IsInvalid);
        }

        /// <summary>
        /// Deletes files only; the in-memory list is left as it is until the next Load. Returns the
        /// number of files deleted.
        /// </summary>
        public int PurgeInvalid()
        {
            return _PurgeLicenseFiles(_ShouldRemove);
        }

        /// <summary>
        /// Returns true only when the path matches neither the current nor the older name, compared
        /// case-insensitively, so files named under either scheme survive import.
        /// </summary>
        private bool _BadFileName(string licenseFileName, License licLoaded)
        {
            var actualName = _MakeFileName(licLoaded);
            if (!string.Equals(licenseFileName, actualName, StringComparison.OrdinalIgnoreCase))
            {
                actualName = _MakeFileNameOld(licLoaded);
                return !string.Equals(licenseFileName, actualName, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// Builds "&lt;dir&gt;&lt;sep&gt;Shipping-&lt;ProductCode&gt;.license" for shipping
        /// licenses. Other licenses get "&lt;dir&gt;&lt;sep&gt;&lt;issue date in UTC as
        /// yyyy-MM-dd&gt;-&lt;ProductCode&gt;-&lt;options&gt;-&lt;Quantity&gt;.license".
        /// </summary>
        private String _MakeFileName(License licAdd)
        {
            StringBuilder sbFileName = new StringBuilder();

            sbFileName.Append(_strLicenseDirectory);
            sbFileName.Append(Path.DirectorySeparatorChar);
            if (licAdd.IsShipping())
            {
                sbFileName.Append("Shipping");
                sbFileName.Append("-");
                sbFileName.Append(licAdd.ProductCode);
            }
            else
            {
                DateTime dExpires = licAdd.DateIssued.ToUniversalTime();

                sbFileName.Append(dExpires.ToString("yyyy-MM-dd"));
                sbFileName.Append("-");
                sbFileName.Append(licAdd.ProductCode);
                sbFileName.Append("-");
                sbFileName.Append(licAdd.MakeOptionsList());
                sbFileName.Append("-");
                sbFileName.Append(licAdd.Quantity);
            }
            sbFileName.Append(".license");
            return sbFileName.ToString();
        }

        /// <summary>
        /// Same layout as _MakeFileName without the product code, so shipping licenses become
        /// "Shipping.license".
        /// </summary>
        private String _MakeFileNameOld(License licAdd)
        {
            StringBuilder sbFileName = new StringBuilder();

            sbFileName.Append(_strLicenseDirectory);
            sbFileName.Append(Path.DirectorySeparatorChar);
            if (licAdd.IsShipping())
            {
                sbFileName.Append("Shipping");
            }
            else
            {
                DateTime dExpires = licAdd.DateIssued.ToUniversalTime();

                sbFileName.Append(dExpires.ToString("yyyy-MM-dd"));
                sbFileName.Append("-");
                sbFileName.Append(licAdd.MakeOptionsList());
                sbFileName.Append("-");
                sbFileName.Append(licAdd.Quantity);
            }
            sbFileName.Append(".license");
            return sbFileName.ToString();
        }

        /// <summary>
        /// Directory.GetFiles runs before the lock is taken. Inside the lock the list is cleared
        /// and every file is loaded with retries and given its ValidationStatus. A file is deleted
        /// when its license is Invalid, misnamed, or its processing threw. Surviving licenses are
        /// added only if _IsLegal accepts them, so illegal files are neither loaded nor deleted.
        /// Returns the count of valid licenses, which Load ignores.
        /// </summary>
        private int _ImportLicenseFiles(ExecutionTokenCollection tokenCollection)
        {
            string[] straFiles = Directory.GetFiles(_strLicenseDirectory, "*.license");
            int iCounter = 0;
            int iValidToken = 0;

            License licLoaded;
            bool bDeleteFile;
            string strFile;

            lock (_syncLoad)
            {
                _lstLicenses.Clear();

                for (; iCounter < straFiles.Length; iCounter++)
                {
                    strFile = straFiles[iCounter];
                    bDeleteFile = false;
                    licLoaded = null;

                    try
                    {
                        // A null result means every retry hit an I/O or access error; such a file
                        // is kept for a later attempt.
                        licLoaded = _LoadLicense(strFile, 10);

                        if (licLoaded != null)
                        {
                            licLoaded.ValidationStatus = tokenCollection.GetLicenseStatus(licLoaded);

                            bDeleteFile = _ShouldRemoveLoad(licLoaded) || _BadFileName(strFile, licLoaded);
                            if (!bDeleteFile)
                            {
                                if (_IsLegal(licLoaded))
                                {
                                    _Add(licLoaded, true);
                                    if (_IsValid(licLoaded))
                                    {
                                        iValidToken++;
                                    }

                                    AppLog.Output.WriteInformation("Loaded '" + strFile + "'", "Product License");
                                }
                            }
                        }
                    }
                    catch (Exception exCaught)
                    {
                        // Any other exception, such as malformed XML, marks the file for deletion.
                        bDeleteFile = true;
                        AppLog.Output.WriteError("Importing '" + strFile + "'", "Product License", exCaught);
                    }

                    if (bDeleteFile)
                    {
                        try
                        {
                            // licLoaded is null here only when the exception came from
                            // _LoadLicense, before a license existed.
                            if (licLoaded == null)
                            {
                                AppLog.Output
                                    .WriteInformation(
                                        "Deleting '" + strFile + "' - could not load",
                                        "Product License");
                            }
                            else
                            {
                                AppLog.Output
                                    .WriteInformation(
                                        $"Deleting '{strFile}' - {licLoaded.Status}, {licLoaded.ValidationStatus}",
                                        "Product License");
                            }

                            File.Delete(strFile);
                        }
                        catch (Exception exCaught)
                        {
                            AppLog.Output.WriteError("Deleting '" + strFile + "'", "Product License", exCaught);
                        }
                    }
                }
            }

            return iValidToken;
        }

        /// <summary>
        /// Uses the same load-and-delete loop as the import but leaves the list alone. A null
        /// funcDelete deletes only files whose loading throws. Files that stay unreadable after
        /// retries are kept.
        /// </summary>
        private int _PurgeLicenseFiles(Func<License, bool> funcDelete)
        {
            int iReturn = 0;
            string[] straFiles = Directory.GetFiles(_strLicenseDirectory, "*.license");
            int iCounter = 0;

            License licLoaded;
            bool bDeleteFile;

            lock (_syncLoad)
            {
                for (; iCounter < straFiles.Length; iCounter++)
                {
                    bDeleteFile = false;
                    licLoaded = null;

                    try
                    {
                        licLoaded = _LoadLicense(straFiles[iCounter], 10);
                        if (licLoaded != null && funcDelete != null)
                        {
                            bDeleteFile = funcDelete(licLoaded);
                        }
                    }
                    catch (Exception exCaught)
                    {
                        bDeleteFile = true;
                        AppLog.Output.WriteError("Purging '" + straFiles[iCounter] + "'", "Product License", exCaught);
                    }

                    if (bDeleteFile)
                    {
                        try
                        {
                            if (licLoaded == null)
                            {
                                AppLog.Output
                                    .WriteInformation(
                                        "Deleting '" + straFiles[iCounter] + "' - could not load",
                                        "Product License");
                            }
                            else
                            {
                                AppLog.Output
                                    .WriteInformation(
                                        $"Deleting '{straFiles[iCounter]}' - {licLoaded.Status}, {licLoaded.ValidationStatus}",
                                        "Product License");
                            }

                            File.Delete(straFiles[iCounter]);
                            iReturn++;
                        }
                        catch (Exception exCaught)
                        {
                            AppLog.Output.WriteError("Deleting '" + straFiles[iCounter] + "'", "Product License", exCaught);
                        }
                    }
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Retries only IOException and UnauthorizedAccessException, sleeping nretry times a random
        /// 3 to 10 ms each time. With 10 retries the total wait is at most 550 ms. Other exceptions
        /// propagate, and null is returned once retries run out.
        /// </summary>
        private License _LoadLicense(String fileName, int retryCount)
        {
            int nretry = 0;
            Random rnd = new Random();
            License licLicense;

            for (; ;)
            {
                try
                {
                    licLicense = License.FromFile(fileName);
                    break;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (nretry < retryCount)
                    {
                        nretry++;
                        Thread.Sleep(nretry * rnd.Next(3, 11));
                        continue;
                    }
                    else
                    {
                        licLicense = null;
                        break;
                    }
                }
            }

            return licLicense;
        }

        /// <summary>
        /// BinarySearch matches by CompareTo, so a hit means an equal-ranked license, not
        /// necessarily the same object or ID.
        /// </summary>
        private int _IndexOf(License licAdd)
        {
            int iReturn = _lstLicenses.BinarySearch(licAdd);
            if (iReturn < 0)
            {
                iReturn = -1;
            }
            return iReturn;
        }

        /// <summary>
        /// A miss gives the bitwise complement of the insertion point, and inserting there keeps
        /// the list sorted. A hit replaces the equal-ranked entry with licAdd; after an insert, the
        /// line below just rewrites the same slot.
        /// </summary>
        private int _Add(License licAdd, bool internalLoad)
        {
            int iReturn = _lstLicenses.BinarySearch(licAdd);
            if (iReturn < 0)
            {
                iReturn = ~iReturn;
                _lstLicenses.Insert(iReturn, licAdd);

                if (!internalLoad)
                {
                    AppLog.Output.WriteInformation("License " + licAdd.ID + " (" + licAdd.ProductCode + ")", "Product License", "Added");
                }
            }
            _lstLicenses[iReturn] = licAdd;

            return iReturn;
        }

        /// <summary>
        /// Used during import, where only the token collection's verdict decides deletion.
        /// </summary>
        private bool _ShouldRemoveLoad(License licAdd)
        {
            if (licAdd == null)
            {
                return true;
            }

            if (licAdd.ValidationStatus == LicenseValidationStatus.Invalid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by PurgeInvalid, which also removes files whose signature status is anything but
        /// SignedValid.
        /// </summary>
        private bool _ShouldRemove(License licAdd)
        {
            if (_ShouldRemoveLoad(licAdd))
            {
                return true;
            }

            if (licAdd.Status != LicenseStatus.SignedValid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Valid requires both a verified, unexpired signature and a Valid verdict from the token
        /// collection.
        /// </summary>
        private bool _IsValid(License licAdd)
        {
            if (licAdd.Status == LicenseStatus.SignedValid
                && licAdd.ValidationStatus == LicenseValidationStatus.Valid)
            {
                return true;
            }

            return false;
        }

        private bool _IsInvalid(License licAdd)
        {
            if (licAdd.Status == LicenseStatus.SignedValid
                && licAdd.ValidationStatus != LicenseValidationStatus.Valid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shipping licenses pass without a signature. Others must be signed, which admits
        /// SignedInvalid and SignedBadComputerID but not BadSignature or Unsigned.
        /// </summary>
        private bool _IsLegal(License licAdd)
        {
            if (!_licenseService.ShouldAllowProductCode(licAdd.ProductCode))
            {
                return false;
            }

            if (licAdd.IsShipping())
            {
                return true;
            }

            if (licAdd.IsSigned())
            {
                return true;
            }

            return false;
        }
    }
}
