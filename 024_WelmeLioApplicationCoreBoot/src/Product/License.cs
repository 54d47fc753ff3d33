/*
 * Represents one product license: a cloned license record plus a signature, and a status derived
 * from checking that signature. CreateLicense makes new licenses: it applies the shipping rules to
 * the record, signs it with a private key and validates it. FromFile and FromCertificate read
 * existing licenses from their XML form and then validate them. Validate sets the status from
 * PublicKey, the expiry date, the options and the local machine ID. CompareTo gives the ordering
 * that LicenseCollection uses for sorting and binary search.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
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
    public class License : IComparable<License>
    {
        private ILicenseRecord _lrData;
        private LicenseStatus _lsStatus;
        /// <summary>
        /// Validate verifies every signature against this value.
        /// </summary>
        public static string PublicKey = @"<RSAKeyValue><Modulus>X+ls0j2qaZt6y79+8xEb21+bWt6IJ2lYP9jhGxFEnnZv6KcYTyuAO3ZiIBJVQ5nf65PID+p/PwL6BwKk+J+v2w==</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";
        public const string ROLE_FREE = "FREE";
        public const string ROLE_LITE = "LITE";
        public const string ROLE_PRO_FULL = "PRO_FULL";
        /// <summary>
        /// While the signature is empty, Validate leaves the status as Unsigned.
        /// </summary>
        private string _strSignature = string.Empty;
        /// <summary>
        /// Works on a Clone of the given record; Check may then change that clone's ID, expiry and
        /// quantity.
        /// </summary>
        private License(ILicenseRecord lrData, bool bShipping)
        {
            _lrData = (ILicenseRecord)lrData.Clone();
            Check(bShipping);
        }
        private License()
        {
        }
        public Guid ID => _lrData.ID;
        public string ComputerID => _lrData.ComputerID;
        public string Issuer => _lrData.Issuer;
        public string Licensee => _lrData.Licensee;
        public string Email => _lrData.Email;
        public string ProductName => _lrData.ProductName;
        public string ProductCode => _lrData.ProductCode;
        public int Quantity => _lrData.Quantity;
        public DateTime DateIssued => _lrData.DateIssued;
        public DateTime? DateExpires => _lrData.DateExpires;
        /// <summary>
        /// Whole days from now to the expiry, or null when there is no expiry. The cast truncates
        /// toward zero, so 1.9 days left gives 1, and half a day past expiry still gives 0.
        /// </summary>
        public int? DaysToExpire { get
            {
                return _lrData.DateExpires.HasValue ? (int?)(_lrData.DateExpires.Value - DateTime.Now).TotalDays : null;
            } }
        public IEnumerable<ILicenseOption> OptionRoles => _lrData.LicenseOptions.OptionRoles();
        public IEnumerable<ILicenseOption> ValidOptionRoles => _lrData.LicenseOptions.ValidOptionRoles();
        public Uri Domain => _lrData.Domain;
        public string APIRoot => _lrData.APIRoot;
        public string ProductPath => _lrData.ProductPath;
        public string DownloadURL => MakeProductLink("Download");
        public string ProductURL => MakeProductLink("Home");
        public LicenseStatus Status => _lsStatus;

        /// <summary>
        /// Each link builder below appends its path straight after the domain's AbsoluteUri without
        /// adding a separator.
        /// </summary>
        public string MakeSiteLink(string strLocationCode)
        {
            StringBuilder sbURL;
            sbURL = new StringBuilder();
            sbURL.Append(_lrData.Domain.AbsoluteUri);
            sbURL.Append("StaticLink/Site/");
            sbURL.Append(strLocationCode);
            return sbURL.ToString();
        }
        public string MakeHelpLink(string strTopic, string strLocationCode)
        {
            StringBuilder sbURL;
            sbURL = new StringBuilder();
            sbURL.Append(_lrData.Domain.AbsoluteUri);
            sbURL.Append("StaticLink/Help/");
            sbURL.Append(strTopic);
            sbURL.Append("/");
            sbURL.Append(strLocationCode);
            return sbURL.ToString();
        }
        public string MakeProductLink(string strLocationCode)
        {
            StringBuilder sbURL;
            sbURL = new StringBuilder();
            sbURL.Append(_lrData.Domain.AbsoluteUri);
            sbURL.Append("StaticLink/Product/");
            sbURL.Append(ProductCode);
            sbURL.Append("/");
            sbURL.Append(strLocationCode);
            return sbURL.ToString();
        }
        public string MakeProductResourceURL(string strEntryPoint)
        {
            StringBuilder sbURL;
            sbURL = new StringBuilder();
            sbURL.Append(_lrData.Domain.AbsoluteUri);
            sbURL.Append("ContentProduct/");
            sbURL.Append(ProductCode);
            sbURL.Append('/');
            sbURL.Append(strEntryPoint);
            return sbURL.ToString();
        }
        /// <summary>
        /// Rebuilds the domain with the requested scheme. Splitting the absolute URI on '/' gives
        /// the scheme piece first, then an empty piece from "//", then the host, any path segments
        /// and a trailing empty piece. Index 0 is skipped and empty pieces are dropped, and each
        /// remaining piece is written with a '/' after it. APIRoot and the entry point follow.
        /// </summary>
        public string MakeProductWEBCallURL(string strEntryPoint, bool bSecure)
        {
            StringBuilder sbURL;
            string[] strParts;
            sbURL = new StringBuilder();
            strParts = _lrData.Domain.AbsoluteUri.Split('/');
            if (bSecure == true)
                sbURL.Append(Uri.UriSchemeHttps);
            else
                sbURL.Append(Uri.UriSchemeHttp);
            sbURL.Append("://");
            for (int intIndex = 1; intIndex < strParts.Length; ++intIndex)
                if (strParts[intIndex].Length > 0)
                {
                    sbURL.Append(strParts[intIndex]);
                    sbURL.Append('/');
                }
            sbURL.Append(_lrData.APIRoot);
            sbURL.Append('/');
            sbURL.Append(strEntryPoint);
            return sbURL.ToString();
        }
        public string MakeOptionsList()
        {
            return _lrData.LicenseOptions.ToString();
        }
        /// <summary>
        /// Check gives shipping licenses the empty ID. LicenseCollection.IsLegal accepts such
        /// licenses whatever their signature.
        /// </summary>
        public bool IsShipping()
        {
            return _lrData.ID == Guid.Empty;
        }
        /// <summary>
        /// Covers the statuses Validate can set after the signature has been verified; Unsigned and
        /// BadSignature are excluded.
        /// </summary>
        public bool IsSigned()
        {
            return _lsStatus == LicenseStatus.SignedValid || _lsStatus == LicenseStatus.SignedInvalid || _lsStatus == LicenseStatus.SignedBadComputerID;
        }
        /// <summary>
        /// Asks the option list directly, without regard to the license status.
        /// </summary>
        public bool IsFull()
        {
            return _lrData.LicenseOptions.HaveOption(ROLE_PRO_FULL);
        }
        public bool HaveOption(string strRole)
        {
            return _lrData.LicenseOptions.HaveOption(strRole);
        }
        /// <summary>
        /// Orders by product code, then status, then option weight, then issue date, each compared
        /// as other against this. Product codes therefore fall in descending order, higher status
        /// values and heavier option sets come earlier, and newer licenses come before older ones.
        /// A zero result is what BinarySearch in LicenseCollection treats as the same license.
        /// </summary>
        public int CompareTo(License other)
        {
            int intHaveResult;
            intHaveResult = string.Compare(other._lrData.ProductCode, _lrData.ProductCode, StringComparison.OrdinalIgnoreCase);
            if (intHaveResult == 0)
            {
                intHaveResult = other.Status - this.Status;
                if (intHaveResult == 0)
                {
                    intHaveResult = other._lrData.LicenseOptions.Weight - this._lrData.LicenseOptions.Weight;
                    if (intHaveResult == 0)
                        intHaveResult = DateTime.Compare(other._lrData.DateIssued, this._lrData.DateIssued);
                }
            }
            return intHaveResult;
        }
        /// <summary>
        /// Hands out a Clone rather than the held record.
        /// </summary>
        public ILicenseRecord ExtractRecord()
        {
            return (ILicenseRecord)this._lrData.Clone();
        }
        /// <summary>
        /// Produces the options, the issue date as yyyy-MM-dd and the status name, with the options
        /// and the status each passed through AddSpace.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbReturn;
            sbReturn = new StringBuilder();
            sbReturn.Append(_lrData.LicenseOptions.ToString().AddSpace());
            sbReturn.Append(" - ");
            sbReturn.Append(this.DateIssued.ToString("yyyy-MM-dd"));
            sbReturn.Append(" (");
            sbReturn.Append(this.Status.ToString().AddSpace());
            sbReturn.Append(")");
            return sbReturn.ToString();
        }
        public void SaveAs(string strFileName)
        {
            using (StreamWriter swWriteTo = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                Storage_SaveTo(swWriteTo);
            }
        }
        /// <summary>
        /// With bEncoded, the XML becomes Base64 of its UTF-8 bytes, broken into 80-character
        /// lines. The loop starts at 80 and steps by 82 because each inserted line break adds two
        /// characters. A 200-character string gets breaks at 80 and 162, leaving lines of 80, 80
        /// and 40.
        /// </summary>
        public string MakeCertificate(bool bEncoded)
        {
            StringBuilder sbReturn;
            sbReturn = new StringBuilder();
            using (StringWriter swWriteTo = new StringWriter(sbReturn))
            {
                Storage_SaveTo(swWriteTo);
            }

            if (bEncoded == true)
            {
                byte[] byStore;
                byStore = System.Text.Encoding.UTF8.GetBytes(sbReturn.ToString());
                sbReturn.Length = 0;
                sbReturn.Append(Convert.ToBase64String(byStore));
                for (var intCurrent = 80; intCurrent < sbReturn.Length; intCurrent += 82)
                    sbReturn.Insert(intCurrent, "\r\n");
            }
            return sbReturn.ToString();
        }
        /// <summary>
        /// Check runs in the constructor and may change the record, so signing must come after it.
        /// Validate runs last so the status reflects the new signature; a private key that does not
        /// match PublicKey gives BadSignature.
        /// </summary>
        public static License CreateLicense(ILicenseRecord lrData, bool bShipping, string strPrivateKey)
        {
            License licReturn;
            licReturn = new License(lrData, bShipping);
            licReturn.Sign(strPrivateKey);
            licReturn.Validate();
            return licReturn;
        }
        /// <summary>
        /// Unlike FromCertificate, read and parse errors reach the caller.
        /// </summary>
        public static License FromFile(string strFileName)
        {
            License licReturn;
            licReturn = new License();
            using (StreamReader srFileName = new StreamReader(strFileName, System.Text.Encoding.UTF8, true))
            {
                licReturn.Storage_LoadFrom(srFileName);
            }
            licReturn.Validate();
            return licReturn;
        }
        /// <summary>
        /// Returns null for a null or empty string, and for any failure while decoding, parsing or
        /// validating. Convert.FromBase64String ignores whitespace, so the line breaks that
        /// MakeCertificate inserts need no removal.
        /// </summary>
        public static License FromCertificate(string strCertificate, bool bEncoded)
        {
            License licReturn = null;
            if (string.IsNullOrEmpty(strCertificate) == true)
                return licReturn;
            try
            {
                if (bEncoded == true)
                {
                    byte[] byConvert;
                    byConvert = System.Convert.FromBase64String(strCertificate);
                    strCertificate = System.Text.Encoding.UTF8.GetString(byConvert);
                }
                licReturn = new License();
                using(System.IO.StringReader srInput = new System.IO.StringReader(strCertificate))
                {
                    licReturn.Storage_LoadFrom(srInput);
                }
                licReturn.Validate();
            }
            catch (Exception)
            {
                licReturn = null;
            }
            return licReturn;
        }
        /// <summary>
        /// Writes a License element containing a Version attribute, the record's own XML when the
        /// record implements ILicenseRecordInt, and a Signature entry. CloseOutput is off so that
        /// closing the XmlWriter leaves the caller's writer open for its own using block. The
        /// fragment conformance level lets the element be written without starting a document.
        /// </summary>
        private void Storage_SaveTo(TextWriter twTarget)
        {
            XmlWriter xwOut = null;
            ILicenseRecordInt licenseRecordInt;
            try
            {
                licenseRecordInt = _lrData as ILicenseRecordInt;
                var wsSettings = new XmlWriterSettings();
                wsSettings.Indent = true;
                wsSettings.CloseOutput = false;
                wsSettings.ConformanceLevel = ConformanceLevel.Fragment;
                xwOut = XmlWriter.Create(twTarget, wsSettings);
                xwOut.WriteStartElement("License");
                xwOut.WriteAttributeString("Version", this._lrData.Version.ToString(CultureInfo.InvariantCulture));
                if (licenseRecordInt != null)
                    licenseRecordInt.WriteXML(xwOut);
                RecordHelper.WriteEntry(xwOut, "Signature", this._strSignature);
                xwOut.WriteEndElement();
            }
            finally
            {
                if (xwOut != null)
                {
                    xwOut.Flush();
                    xwOut.Close();
                    xwOut = null;
                }
            }
        }
        /// <summary>
        /// Keeps the name of the current element so that text counts as the signature only inside
        /// Signature. On a License element, the Version attribute picks the record type, using 0
        /// when the attribute is missing or not a number. The record then reads its own XML and
        /// returns the element name the reader stands on.
        /// </summary>
        private void Storage_LoadFrom(TextReader trSource)
        {
            XmlReader xrIn = null;
            string strLocalName = string.Empty;
            try
            {
                var wsSettings = new XmlReaderSettings() { IgnoreWhitespace = true };
                xrIn = XmlReader.Create(trSource, wsSettings);
                while (xrIn.Read())
                {
                    switch (xrIn.NodeType)
                    {
                        case XmlNodeType.Element:
                            strLocalName = xrIn.Name;
                            if (strLocalName == "License")
                            {
                                string strVersion;
                                ILicenseRecordInt licenseRecordInt;
                                int intVersion = 0;

                                strVersion = xrIn.GetAttribute("Version");
                                int.TryParse(strVersion, out intVersion);
                                _lrData = RecordHelper.CreateRecord(intVersion);
                                licenseRecordInt = _lrData as ILicenseRecordInt;
                                if(licenseRecordInt != null)
                                    strLocalName = licenseRecordInt.ReadXML(xrIn);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Clearing the name at each end tag stops later text from being read
                            // as the signature.
                            strLocalName = string.Empty;
                            break;
                        case XmlNodeType.Text:
                            if (strLocalName == "Signature")
                                _strSignature = xrIn.Value;
                            break;
                    }
                }
            }
            finally
            {
                if (xrIn != null)
                {
                    xrIn.Close();
                    xrIn = null;
                }
            }
        }
        /// <summary>
        /// Does nothing when the record does not implement ILicenseRecordInt, so the signature
        /// stays as it was.
        /// </summary>
        private void Sign(string strPrivateKey)
        {
            ILicenseRecordInt liceneRecordInt;
            liceneRecordInt = _lrData as ILicenseRecordInt;
            if (liceneRecordInt != null)
                _strSignature = Encryption.CreateSignature(strPrivateKey, liceneRecordInt.MakeValidationString());
        }
        /// <summary>
        /// Starts from Unsigned, which stays when there is no signature or the record does not
        /// implement ILicenseRecordInt. After a verified signature the status is SignedValid; a
        /// past expiry or the lack of any valid option turns it to SignedInvalid. A non-empty
        /// computer ID that differs from the local machine's gives SignedBadComputerID, which
        /// overrides both. A failed check gives BadSignature.
        /// </summary>
        private void Validate()
        {
            ILicenseRecordInt liceneRecordInt;
            liceneRecordInt = _lrData as ILicenseRecordInt;
            _lsStatus = LicenseStatus.Unsigned;
            if (string.IsNullOrEmpty(_strSignature) == false && liceneRecordInt != null)
            {
                if (Encryption.VerifySignature(License.PublicKey, _strSignature, liceneRecordInt.MakeValidationString()) == true)
                {
                    _lsStatus = LicenseStatus.SignedValid;
                    if (this._lrData.DateExpires.HasValue == true && this._lrData.DateExpires.Value < DateTime.Now)
                        _lsStatus = LicenseStatus.SignedInvalid;
                    if(this._lrData.LicenseOptions.Count(licenseOption => licenseOption.IsValid()) == 0)
                        _lsStatus = LicenseStatus.SignedInvalid;
                    if (string.IsNullOrEmpty(this._lrData.ComputerID) == false && 
                        string.Compare(this._lrData.ComputerID, MachineID.Local.ID, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        _lsStatus = LicenseStatus.SignedBadComputerID;
                        return;
                    }
                }
                else
                    _lsStatus = LicenseStatus.BadSignature;
            }
        }
        /// <summary>
        /// For a shipping license, LITE clears the expiry; otherwise FREE is required, and anything
        /// else throws. Shipping licenses then get the empty ID and quantity 1. Other licenses get
        /// a new ID when theirs is empty and must hold at least one valid option.
        /// </summary>
        private void Check(bool bShipping)
        {
            if (bShipping == true)
            {
                if (_lrData.LicenseOptions.HaveOption(ROLE_LITE) == true)
                    _lrData.DateExpires = null;
                else
                    if (_lrData.LicenseOptions.HaveOption(ROLE_FREE) == false)
                    throw new ArgumentException("Shipping license must be LITE or FREE");
                _lrData.ID = Guid.Empty;
                _lrData.Quantity = 1;
            }
            else
            {
                if (_lrData.ID == Guid.Empty)
                    _lrData.ID = Guid.NewGuid();
                if (_lrData.LicenseOptions.Count(licenseOption => licenseOption.IsValid()) == 0)
                    throw new ArgumentException("License has no valid options");
            }
        }
    }
}
