using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.ApplicationCore.Common.Exceptions;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using WelmeLio.ApplicationCore.Common.Licensing.Record;

namespace WelmeLio.ApplicationCore.Common.Licensing
{
	/// <summary>
	/// Class that represents the collection of licenses
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public class LicenseCollection : IEnumerable<License>
	{
		private readonly ExecutionContextCommon _eccOwner;
		private readonly List<License> _lstLicenses = new List<License>();
		private readonly string _strLicenseDirectory;

		internal LicenseCollection(ExecutionContextCommon eccOwner)
		{
			_eccOwner = eccOwner;
			_strLicenseDirectory = _eccOwner.AppDataPath + Path.DirectorySeparatorChar + "License";
			Directory.CreateDirectory(_strLicenseDirectory);
		}

		/// <summary>
		/// Gets the number of licenses
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return _lstLicenses.Count; }
		}

		/// <summary>
		/// Gets the license at the index
		/// </summary>
		/// <value>The license.</value>
		public License this[int intIndex] => _lstLicenses[intIndex];

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<License> GetEnumerator()
		{
			return _lstLicenses.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _lstLicenses.GetEnumerator();
		}

		/// <summary>
		/// Returns how many licences became valid through this reload, not the total. The list is
		/// cleared and rebuilt from disk, so a reload that loses licences can give a negative
		/// result.
		/// </summary>
		internal int Load(ExecutionTokenCollection tokenCollection)
		{
			int intBaseCount = _lstLicenses.Count(_IsValid);

			_ImportLicenseFiles(tokenCollection);

			return _lstLicenses.Count(_IsValid) - intBaseCount;
		}

		/// <summary>
		/// Relies on the list being kept sorted through BinarySearch inserts, so the first valid
		/// licence covering any required role is taken as the best one. Returns null when no valid
		/// licence matches.
		/// </summary>
		internal License FindBestLicense(AppRoleCollection rolesRequired)
		{
			//The licenses are sorted, so just get the first matching license for the given roles
			for (int intIndex = 0; intIndex < _lstLicenses.Count; intIndex++)
			{
				License licItem = _lstLicenses[intIndex];

				if (!_IsValid(licItem) || !rolesRequired.HasAny(licItem.ValidOptionRoles()))
					continue;

				return licItem;
			}

			return null;
		}

		/// <summary>
		/// Reads a license from a certificate and adds it to the collection
		/// </summary>
		/// <param name="strCertificate">The certificate.</param>
		/// <returns>The loaded license</returns>
		public License AddCertificate(string strCertificate)
		{
			License licLoad = License.FromCertificate(strCertificate, true);
			if (licLoad == null)
				throw new LicenseException("The certificate could not be read.");

			return AddLicense(licLoad);
		}

		/// <summary>
		/// Adds a license and saves it to disk
		/// </summary>
		/// <param name="licAdd">The license.</param>
		/// <returns>The added license</returns>
		public License AddLicense(License licAdd)
		{
			if (!_IsLegal(licAdd))
				throw new LicenseException("The license is for another product or the signature is invalid.");

			// The licence is written to disk only when no equal licence is already in the list, so
			// adding a duplicate is a no-op that still returns the argument.
			if (_IndexOf(licAdd) == -1)
			{	//If it wasn't already loaded, save it and add it
				string strSaveFileName = _MakeFileName(licAdd);
				try
				{
					// The file is saved before the licence goes into the list, so a failed save
					// leaves the collection unchanged. The error is logged and not rethrown, so
					// callers still get the licence back.
					licAdd.SaveAs(strSaveFileName);
					_Add(licAdd, false);

					_eccOwner.OnLicensesChanged();
				}
				catch (Exception ex)
				{
					AppLog.Output.WriteError("Saving '" + strSaveFileName + "'", "Product License", ex);
				}
			}

			return licAdd;
		}

		/// <summary>
		/// Removes the license.
		/// </summary>
		/// <param name="licRemove">The license.</param>
		/// <returns><c>true</c> if the license was removed; otherwise, <c>false</c>.</returns>
		public bool RemoveLicense(License licRemove)
		{
			if (licRemove != null)
			{
				int intIndex = _IndexOf(licRemove);
				if (intIndex != -1)
				{
					// Every file on disk whose licence has the same ID is deleted, including
					// copies saved under other names, before the in-memory entry is removed.
					_PurgeLicenseFiles(lic => lic.ID == licRemove.ID);

					_lstLicenses.RemoveAt(intIndex);
					_eccOwner.OnLicensesChanged();

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the "best" license to use at the moment
		/// </summary>
		/// <returns>The first license, or null if there isn't one</returns>
		public License MostValid()
		{
			return _lstLicenses.FirstOrDefault();
		}

		/// <summary>
		/// Returns those licenses that are considered "full" - all but shipping
		/// </summary>
		/// <returns>The full licenses</returns>
		public IEnumerable<License> FullLicenses()
		{
			return _lstLicenses.Where(lic => !lic.IsShipping());
		}

		/// <summary>
		/// Determines whether there are full licenses in the collection.
		/// </summary>
		/// <returns>
		///   <c>true</c> if there are full licenses; otherwise, <c>false</c>.
		/// </returns>
		public bool HaveFullLicenses()
		{
			return _lstLicenses.Any(lic => !lic.IsShipping());
		}

		/// <summary>
		/// Gets a value indicating whether there are invalid licenses.
		/// </summary>
		/// <returns>
		///   <c>true</c> if there are invalid licenses; otherwise, <c>false</c>.
		/// </returns>
		public bool HaveInvalidLicenses()
		{
			return _lstLicenses.Any(_IsInvalid);
		}

		/// <summary>
		/// Purges the invalid license files.
		/// </summary>
		/// <returns>The number of licenses purged</returns>
		public int PurgeInvalid()
		{
			return _PurgeLicenseFiles(_ShouldRemove);
		}

		/// <summary>
		/// A file counts as badly named only if it matches neither the current naming scheme nor
		/// the old one without the product code. Comparison ignores case, which suits
		/// case-insensitive file systems.
		/// </summary>
		private bool _BadFileName(string licenseFileName, License licLoaded)
		{
			var strFileName = _MakeFileName(licLoaded);
			if (!string.Equals(licenseFileName, strFileName, StringComparison.InvariantCultureIgnoreCase))
			{
				strFileName = _MakeFileNameOld(licLoaded);
				return !string.Equals(licenseFileName, strFileName, StringComparison.InvariantCultureIgnoreCase);
			}

			return false;
		}

		/// <summary>
		/// Shipping licences get one file per product code, so a newer shipping licence overwrites
		/// the older one. Other licences are keyed by UTC issue date, product, options and
		/// quantity, for example "2020-03-01-P1-opts-5.license".
		/// </summary>
		private string _MakeFileName(License licAdd)
		{
			StringBuilder sbTarget = new StringBuilder();
			sbTarget.Append(_strLicenseDirectory);
			sbTarget.Append(Path.DirectorySeparatorChar);
			if (licAdd.IsShipping())
			{
				sbTarget.Append("Shipping");
				sbTarget.Append("-");
				sbTarget.Append(licAdd.ProductCode);
			}
			else
			{
				var dtmIssued = licAdd.DateIssued.ToUniversalTime();
				sbTarget.Append(dtmIssued.ToString("yyyy-MM-dd"));
				sbTarget.Append("-");
				sbTarget.Append(licAdd.ProductCode);
				sbTarget.Append("-");
				sbTarget.Append(licAdd.MakeOptionsList());
				sbTarget.Append("-");
				sbTarget.Append(licAdd.Quantity);
			}
			sbTarget.Append(".license");
			return sbTarget.ToString();
		}

		private string _MakeFileNameOld(License licAdd)
		{
			StringBuilder sbTarget = new StringBuilder();
			sbTarget.Append(_strLicenseDirectory);
			sbTarget.Append(Path.DirectorySeparatorChar);
			if (licAdd.IsShipping())
			{
				sbTarget.Append("Shipping");
			}
			else
			{
				var dtmIssued = licAdd.DateIssued.ToUniversalTime();
				sbTarget.Append(dtmIssued.ToString("yyyy-MM-dd"));
				sbTarget.Append("-");
				sbTarget.Append(licAdd.MakeOptionsList());
				sbTarget.Append("-");
				sbTarget.Append(licAdd.Quantity);
			}
			sbTarget.Append(".license");
			return sbTarget.ToString();
		}

		private int _ImportLicenseFiles(ExecutionTokenCollection tokenCollection)
		{
			int iCount = 0;
			int intValid = 0;
			bool bDelete;
			License licLoad = null;
			// Listing the files before clearing the list means a failure in GetFiles leaves the
			// current licences in place.
			string[] astrLicenseFiles = Directory.GetFiles(_strLicenseDirectory, "*.license");
			_lstLicenses.Clear();
			for (; iCount < astrLicenseFiles.Length; iCount++)
			{
				string strFile = astrLicenseFiles[iCount];

				bDelete = false;
				licLoad = null;
				try
				{
					licLoad = _LoadLicense(strFile, 10);
					if (licLoad != null)
					{
						licLoad.ValidationStatus = tokenCollection.GetLicenseStatus(licLoad);

						// Licences that are disallowed, marked Invalid by the token collection, or
						// stored under an unexpected name are deleted rather than loaded. Illegal
						// but otherwise acceptable files stay on disk and are skipped.
						bDelete = _ShouldRemoveLoad(licLoad) || _BadFileName(strFile, licLoad);

						if (!bDelete && _IsLegal(licLoad))
						{
							_Add(licLoad, true);
							if (_IsValid(licLoad))
								intValid++;

							AppLog.Output.WriteInformation("Loaded '" + strFile + "'", "Product License");
						}
					}
				}
				catch (Exception ex)
				{
					// Any file that throws while loading is treated as corrupt and deleted.
					bDelete = true;
					AppLog.Output.WriteError("Importing '" + strFile + "'", "Product License", ex);
				}

				if (bDelete)
				{
					try
					{
						// A null licence here means the file could not be read even after the IO
						// retries.
						if (licLoad == null)
							AppLog.Output.WriteInformation("Deleting '" + strFile + "' - could not load", "Product License");
						else
							AppLog.Output.WriteInformation($"Deleting '{strFile}' - {licLoad.Status}, {licLoad.ValidationStatus}", "Product License");

						File.Delete(strFile);
					}
					catch (Exception ex)
					{
						AppLog.Output.WriteError("Deleting '" + strFile + "'", "Product License", ex);
					}
				}
			}

			return intValid;
		}

		private int _PurgeLicenseFiles(Func<License, bool> funcDelete)
		{
			int iCount = 0;
			int intDeleted = 0;
			bool bDelete;
			License licLoad;
			string[] astrLicenseFiles = Directory.GetFiles(_strLicenseDirectory, "*.license");
			for (; iCount < astrLicenseFiles.Length; iCount++)
			{
				bDelete = false;
				licLoad = null;
				try
				{
					// The files themselves are reloaded rather than the in-memory list, so files
					// that were never added to the list can still be purged. A file that cannot be
					// read returns null and is kept, while one that throws is deleted.
					licLoad = _LoadLicense(astrLicenseFiles[iCount], 10);
					if (licLoad != null && funcDelete != null)
						bDelete = funcDelete(licLoad);
				}
				catch (Exception ex)
				{
					bDelete = true;
					AppLog.Output.WriteError("Purging '" + astrLicenseFiles[iCount] + "'", "Product License", ex);
				}

				if (bDelete)
				{
					try
					{
						if (licLoad == null)
							AppLog.Output.WriteInformation("Deleting '" + astrLicenseFiles[iCount] + "' - could not load", "Product License");
						else
							AppLog.Output.WriteInformation($"Deleting '{astrLicenseFiles[iCount]}' - {licLoad.Status}, {licLoad.ValidationStatus}", "Product License");

						File.Delete(astrLicenseFiles[iCount]);
						intDeleted++;
					}
					catch (Exception ex)
					{
						AppLog.Output.WriteError("Deleting '" + astrLicenseFiles[iCount] + "'", "Product License", ex);
					}
				}
			}

			return intDeleted;
		}

		/// <summary>
		/// Retries only on IOException, for example a file locked by another process, up to
		/// retryCount times with a growing random delay (attempt n sleeps n*3 to n*10 ms). After
		/// that it returns null. Other exceptions reach the caller.
		/// </summary>
		private License _LoadLicense(string fileName, int retryCount)
		{
			int iCount = 0;
			Random rndGen = new Random();

			License lic;

			while (true)
			{
				try
				{
					lic = License.FromFile(fileName);
				}
				catch (System.IO.IOException)
				{
					if (iCount >= retryCount)
					{
						lic = null;
						break;
					}

					iCount++;
					Thread.Sleep(iCount * rndGen.Next(3, 11));
					continue;
				}

				break;
			}

			return lic;
		}

		private int _IndexOf(License licAdd)
		{
			// BinarySearch needs the list to stay sorted by License's default comparer, and _Add
			// is what keeps it that way.
			int index = _lstLicenses.BinarySearch(licAdd);
			if (index < 0)
				return -1;

			return index;
		}

		private bool _Add(License licAdd, bool internalLoad)
		{
			int index = _lstLicenses.BinarySearch(licAdd);
			if (index < 0)
			{
				// ~index is the insertion point that keeps the list sorted.
				_lstLicenses.Insert(~index, licAdd);
				if (!internalLoad)
					AppLog.Output.WriteInformation(licAdd.MakeCertificate(true), "Product License", "Added");

				return true;
			}

			// An equal licence is replaced in place rather than duplicated, and false is returned.
			_lstLicenses[index] = licAdd;
			return false;
		}

		private bool _ShouldRemoveLoad(License licAdd)
		{
			if (licAdd == null)
				return true;

			if (!_eccOwner.ShouldAllowStorage(licAdd.ProductCode))
				return true;

			if (licAdd.ValidationStatus == LicenseValidationStatus.Invalid)
				return true;

			return false;
		}

		private bool _ShouldRemove(License licAdd)
		{
			//Remove ones that are completely invalid
			if (_ShouldRemoveLoad(licAdd))
				return true;

			//Remove ones that aren't valid at the moment
			if (licAdd.Status != LicenseStatus.SignedValid)
				return true;

			return false;
		}

		private bool _IsValid(License licAdd)
		{
			return (licAdd.Status == LicenseStatus.SignedValid && licAdd.ValidationStatus == LicenseValidationStatus.Valid);
		}

		private bool _IsInvalid(License licAdd)
		{
			// Counts as invalid only when the signature is good but validation has not confirmed
			// it. Licences with a bad signature are not counted here.
			return (licAdd.Status == LicenseStatus.SignedValid && licAdd.ValidationStatus != LicenseValidationStatus.Valid);
		}

		private bool _IsLegal(License licAdd)
		{
			if (!_eccOwner.ShouldAllowProductCode(licAdd.ProductCode))
				return false;

			//Shipping doesn't need to be signed
			if (licAdd.IsShipping())
				return true;

			if (licAdd.IsSigned())
				return true;

			return false;
		}
	}
}
