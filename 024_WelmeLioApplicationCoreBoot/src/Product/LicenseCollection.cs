/*
 * Keeps the licenses stored as *.license files in the service's license directory, as a list
 * sorted by License.CompareTo that IndexOf, _Add and FindBestLicense depend on. The constructor
 * creates the directory and imports every file. When some file failed, or some imported license is
 * not valid, it then purges the files that cannot be read. Adding writes the license to a
 * generated file name and removing deletes its file; both raise CollectionChanged and then notify
 * the license service.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using WelmeLio.ApplicationCore.Boot.Product.Interface;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Boot.Product.Exceptions;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Events;

namespace WelmeLio.ApplicationCore.Boot.Product
{
    public class LicenseCollection : IObservableCollectionIndexed<License>
    {
        private readonly AppLicenseService _licenseService;
        private readonly string _strLicenseDirectory;
        private readonly List<License> _lstLicenses = new List<License>();
        /// <summary>
        /// Keyed by License instance, and License does not override Equals or GetHashCode, so a
        /// lookup matches only the same object. Holds only names that differ from what
        /// _MakeFileName produces.
        /// </summary>
        private readonly Dictionary<License, string> _dictLicenseFileNames = new Dictionary<License, string>();
        #region INotifyCollectionChanged Members

        #region events
        /// <summary>
        ///  Private event handler for the CollectionChanged event.
        ///  Do NOT make public.
        /// </summary>
        private event CollectionChangeEventIndexedDelegate<License> _evntCollectionChanged;
        #endregion

        public event CollectionChangeEventIndexedDelegate<License> CollectionChanged
        {
            add { this._evntCollectionChanged += value; }
            remove { this._evntCollectionChanged -= value; }
        }
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            CollectionChangeEventIndexedEventArgs<License> ccArgs;

            if (this._evntCollectionChanged != null)
            {
                ccArgs = new CollectionChangeEventIndexedEventArgs<License>(changeAction, intIndex);
                this._evntCollectionChanged(this, ccArgs);
            }
        }
        #endregion
        internal LicenseCollection(AppLicenseService licenseService)
        {
            int intBadBadFileCount = 0;
            int intValidLicensesCount = 0;
            int intImportCount = 0;

            _licenseService = licenseService;
            _strLicenseDirectory = this._licenseService.LicensePath;
            Directory.CreateDirectory(_strLicenseDirectory);
            // A file counts as bad when it fails to load or is not legal for this product; a
            // license counts as valid only when IsValid accepts it. _Purge(false) deletes only
            // files that fail to load, so files for other products, and files with invalid
            // licenses, stay on disk.
            intImportCount = _Import(ref intValidLicensesCount, ref intBadBadFileCount);
            if (intBadBadFileCount > 0 || intImportCount > intValidLicensesCount)
                _Purge(false);
        }
        public int Count => this._lstLicenses.Count;
        public License this[int intIndex] => this._lstLicenses[intIndex];

        public IEnumerator<License> GetEnumerator()
        {
            return _lstLicenses.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lstLicenses.GetEnumerator();
        }
        /// <summary>
        /// Because the list is sorted, the first signed license whose valid option roles share a
        /// role with rolesRequired is the best one by CompareTo's order. A signed but expired or
        /// other-machine license can still be returned. Returns null when nothing matches.
        /// </summary>
        internal License FindBestLicense(AppRoleCollection rolesRequired)
        {
            License licGetBest;

            for (int intLoop = 0; intLoop < this._lstLicenses.Count; ++intLoop)
            {
                licGetBest = this._lstLicenses[intLoop];
                if (licGetBest.IsSigned() == true && rolesRequired.HasAny(licGetBest.ValidOptionRoles))
                    return licGetBest;
            }
            return null;
        }
        /// <summary>
        /// Expects Base64 text; a certificate that cannot be read becomes a LicenseException.
        /// </summary>
        public License AddCertificate(string strCertificate)
        {
            License licReturn;

            licReturn = License.FromCertificate(strCertificate, true);
            if (licReturn == null)
                throw new LicenseException("The certificate could not be read.");
            this.AddLicense(licReturn);
            return licReturn;
        }
        /// <summary>
        /// Throws LicenseException for a license of another product, or one that is neither
        /// shipping nor signed. If an equal license is already present, its index is returned and
        /// nothing is saved or raised. Otherwise the new license is inserted in sorted order,
        /// written to its generated file, and announced to listeners and to the service.
        /// </summary>
        public int AddLicense(License licAdd)
        {
            int intAdded;

            if (this.IsLegal(licAdd) == false)
                throw new LicenseException("The license is for another product or the signature is invalid.");
            intAdded = this.IndexOf(licAdd);
            if (intAdded == -1)
            {
                intAdded = this._Add(licAdd);
                if (intAdded != -1)
                {
                    licAdd.SaveAs(this._MakeFileName(licAdd));
                    this.OnCollectionChanged(CollectionChangeAction.Add, intAdded);
                    this._licenseService.OnLicensesChanged();
                }
            }
            return intAdded;
        }
        /// <summary>
        /// PreRemove is raised while the license is still at its index, so handlers can read it.
        /// Then the file, the map entry and the list item are removed, and Remove reports the same
        /// index. The file name is looked up by this instance, so a different object that only
        /// compares equal gets the generated name.
        /// </summary>
        public bool RemoveLicense(License licRemove)
        {
            int intFound;

            if (licRemove != null)
            {
                intFound = this.IndexOf(licRemove);
                if (intFound != -1)
                {
                    this.OnCollectionChanged(CollectionChangeAction.PreRemove, intFound);
                    File.Delete(this._FileNameGet(licRemove));
                    this._FileNameRemove(licRemove);
                    this._lstLicenses.RemoveAt(intFound);
                    this.OnCollectionChanged(CollectionChangeAction.Remove, intFound);
                    this._licenseService.OnLicensesChanged();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Works on the files only. It deletes each file that fails to load or whose license is not
        /// valid and returns the count, leaving the list and the file-name map unchanged and
        /// raising no event.
        /// </summary>
        public int PurgeInvalid()
        {
            return this._Purge(true);
        }
        /// <summary>
        /// Uses BinarySearch with CompareTo, so any license that compares equal counts as found; -1
        /// means absent.
        /// </summary>
        public int IndexOf(License licAdd)
        {
            int intFound;

            intFound = this._lstLicenses.BinarySearch(licAdd);
            if (intFound < 0)
                return -1;
            return intFound;
        }
        public bool IsValid(License licAdd)
        {
            if (string.Compare(licAdd.ProductCode, this._licenseService.ProductCode, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            if (licAdd.Status == LicenseStatus.SignedValid)
                return true;
            return false;
        }
        /// <summary>
        /// Looser than IsValid: a matching product code plus either the shipping ID or any signed
        /// status, including expired and other-machine ones.
        /// </summary>
        public bool IsLegal(License licAdd)
        {
            if (string.Compare(licAdd.ProductCode, this._licenseService.ProductCode, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            if (licAdd.IsShipping() == true)
                return true;
            if (licAdd.IsSigned() == true)
                return true;
            return false;
        }
        /// <summary>
        /// Adds each legal license from the directory and records its file name. An exception while
        /// reading a file is logged, that file is counted as bad, and the loop goes on. The return
        /// value counts every legal license read, whether or not _Add kept it and whether or not it
        /// is valid.
        /// </summary>
        private int _Import(ref int intValidCount, ref int intBadFileCount)
        {
            int intLoop = 0;
            int intAdded = 0;
            bool bFileBad;
            License licImport;
            string[] strFiles;

            for (strFiles = Directory.GetFiles(_strLicenseDirectory, "*.license");
                 intLoop < strFiles.Length; ++intLoop)
            {
                bFileBad = true;
                try
                {
                    licImport = License.FromFile(strFiles[intLoop]);
                    if (licImport != null && this.IsLegal(licImport) == true)
                    {
                        this._Add(licImport);
                        this._FileNameAdd(licImport, strFiles[intLoop]);
                        if (this.IsValid(licImport))
                            ++intValidCount;
                        ++intAdded;

                        bFileBad = false;
                    }
                }
                catch (Exception eException)
                {
                    Logging.WriteError("License importing '" + strFiles[intLoop] + "'", eException);
                }
                if (bFileBad == true)
                    ++intBadFileCount;
            }
            return intAdded;
        }
        /// <summary>
        /// Reloads every file from disk. Without bIncludeInvalid, only files that throw or give
        /// null are deleted; with it, files whose license is not valid are deleted too.
        /// </summary>
        private int _Purge(bool bIncludeInvalid)
        {
            int intLoop = 0;
            int intDeleted = 0;
            bool bFileBad;
            License licPurge;
            string[] strFiles;

            for (strFiles = Directory.GetFiles(_strLicenseDirectory, "*.license");
                 intLoop < strFiles.Length; ++intLoop)
            {
                bFileBad = false;
                try
                {
                    licPurge = License.FromFile(strFiles[intLoop]);
                    if (licPurge == null)
                        bFileBad = true;
                    else if (bIncludeInvalid == true)
                        bFileBad = this.IsValid(licPurge) == false;
                }
                catch (Exception)
                {
                    bFileBad = true;
                }
                if (bFileBad == true)
                {
                    Logging.WriteInformation("License '" + strFiles[intLoop] + "' is invlaid");
                    File.Delete(strFiles[intLoop]);
                    ++intDeleted;
                }
            }
            return intDeleted;
        }
        /// <summary>
        /// Inserts at the position BinarySearch reports through its complement, which keeps the
        /// list sorted; a result of -3 means index 2. Returns that index, or -1 when an equal
        /// license is already present.
        /// </summary>
        private int _Add(License licAdd)
        {
            int intFound;

            intFound = this._lstLicenses.BinarySearch(licAdd);
            if (intFound < 0)
            {
                intFound = ~intFound;
                this._lstLicenses.Insert(intFound, licAdd);
                return intFound;
            }
            return -1;
        }
        /// <summary>
        /// Records only names that differ, ignoring case, from the generated one; _FileNameGet
        /// falls back to the generated name for the rest.
        /// </summary>
        private void _FileNameAdd(License licAdd, string strFileName)
        {
            if (string.Compare(this._MakeFileName(licAdd), strFileName, StringComparison.OrdinalIgnoreCase) != 0)
                this._dictLicenseFileNames[licAdd] = strFileName;
        }
        private string _FileNameGet(License licCheck)
        {
            string strFileName;

            if (this._dictLicenseFileNames.TryGetValue(licCheck, out strFileName) == false)
                strFileName = this._MakeFileName(licCheck);
            return strFileName;
        }
        private void _FileNameRemove(License licRemove)
        {
            this._dictLicenseFileNames.Remove(licRemove);
        }
        /// <summary>
        /// Builds directory, separator, yyyy-MM-dd issue date, "-", MakeOptionsList, "-", Quantity
        /// and ".license". Two licenses with the same date, options and quantity therefore map to
        /// the same file.
        /// </summary>
        private string _MakeFileName(License licAdd)
        {
            StringBuilder  sbName;

            sbName = new StringBuilder();
            sbName.Append(this._strLicenseDirectory);
            sbName.Append(Path.DirectorySeparatorChar);
            sbName.Append(licAdd.DateIssued.ToString("yyyy-MM-dd"));
            sbName.Append("-");
            sbName.Append(licAdd.MakeOptionsList());
            sbName.Append("-");
            sbName.Append(licAdd.Quantity);
            sbName.Append(".license");
            return sbName.ToString();
        }
    }
}
