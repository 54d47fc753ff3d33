/*
 * Turns a license record into a signed, checked license and reads or writes it as an XML "License"
 * element. The element carries a Version attribute, the record's own XML and a Signature entry.
 * CreateLicense runs three steps in order: the constructor applies the shipping or non-shipping
 * rules to a clone of the record, Sign computes the signature, and Validate sets Status. FromFile
 * and FromCertificate instead rebuild the record and signature with Storage_LoadFrom and then call
 * Validate. ValidationStatus is not computed here; LicenseCollection assigns it through the
 * internal setter.
 */
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Record;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing
{
    /// <summary>
    /// Instances sort through CompareTo so that LicenseCollection can keep a sorted list,
    /// binary-search it and treat its first entry as the best license.
    /// </summary>
    public class License : IComparable<License>
    {
        /// <summary>
        /// Set by the constructor from lrData.Clone(), or by Storage_LoadFrom from the record that
        /// LicenseHelper creates for the stored version.
        /// </summary>
        private ILicenseRecord _lrData;
        private LicenseStatus _lsStatus;
        /// <summary>
        /// While this stays empty, Validate leaves Status as Unsigned without attempting
        /// verification.
        /// </summary>
        private string _strSignature = string.Empty;
        /// <summary>
        /// Only the internal ValidationStatus setter writes this field; the class never reads it
        /// for its own checks.
        /// </summary>
        LicenseValidationStatus _validationStatus;

        /// <summary>
        /// Check runs against the cloned record, so the ID and Quantity it rewrites belong to that
        /// clone, not to the lrData reference itself.
        /// </summary>
        private License(ILicenseRecord lrData, bool bShipping)
        {
            _lrData = (ILicenseRecord)lrData.Clone();
            Check(bShipping);
        }

        /// <summary>
        /// Used only by the loaders, which fill _lrData and _strSignature through Storage_LoadFrom
        /// before calling Validate.
        /// </summary>
        private License()
        { }
        public Guid ID { get { return _lrData.ID; } }

        public int Version { get { return _lrData.Version; } }

        public string ComputerID { get { return _lrData.ComputerID; } }

        public string Issuer { get { return _lrData.Issuer; } }

        public string Licensee { get { return _lrData.Licensee; } }

        public string Owner { get { return _lrData.Owner; } }

        public string ProductName { get { return _lrData.ProductName; } }

        public string ProductCode { get { return _lrData.ProductCode; } }

        public int Quantity { get { return _lrData.Quantity; } }

        public DateTime DateIssued { get { return _lrData.DateIssued; } }

        public DateTime? DateExpires { get { return _lrData.DateExpires; } }

        /// <summary>
        /// Rounds the remaining days away from zero: 2.5 days left gives 3, and 0.5 days past
        /// expiry gives -1. Returns null when the record has no expiry date.
        /// </summary>
        public int? DaysToExpire
        {
            get
            {
                if (_lrData.DateExpires.HasValue)
                {
                    return (int)Math.Round(
                        (_lrData.DateExpires.Value - DateTime.Now).TotalDays,
                        MidpointRounding.AwayFromZero);
                }
                return null;
            }
        }

        public Uri Domain { get { return _lrData.Domain; } }

        public string APIRoot { get { return _lrData.APIRoot; } }

        public string ProductPath { get { return _lrData.ProductPath; } }

        /// <summary>
        /// Keeps only the scheme and host of Domain, dropping any port, path and query.
        /// </summary>
        public string SiteURL
        {
            get
            {
                return
                    _lrData.Domain.GetComponents(
                        UriComponents.Scheme | UriComponents.Host,
                        UriFormat.UriEscaped);
            }
        }

        public string HistoryURL { get { return this.MakeProductLink("History"); } }

        public string DownloadURL { get { return this.MakeProductLink("Download"); } }

        public string ProductURL { get { return this.MakeProductLink("Home"); } }

        public LicenseStatus Status { get { return _lsStatus; } }

        public LicenseValidationStatus ValidationStatus
        {
            get { return _validationStatus; }
            internal set { _validationStatus = value; }
        }

        /// <summary>
        /// The comparison is lifted over DateTime?, so a missing expiry date compares false and
        /// such a license never counts as expired.
        /// </summary>
        public bool HasExpired()
        {
            return _lrData.DateExpires <= DateTime.Now;
        }

        public String MakeOptionsList()
        {
            return _lrData.LicenseOptions.ToString();
        }

        public IEnumerable<ILicenseOption> OptionRoles
        {
            get { return _lrData.LicenseOptions.OptionRoles(); }
        }

        public IEnumerable<ILicenseOption> ValidOptionRoles
        {
            get { return _lrData.LicenseOptions.ValidOptionRoles(); }
        }

        /// <summary>
        /// An empty ID marks a shipping license; Check forces that value for shipping licenses and
        /// replaces it for all others.
        /// </summary>
        public bool IsShipping()
        {
            return _lrData.ID == Guid.Empty;
        }

        /// <summary>
        /// Counts three signed states; BadSignature and Unsigned are excluded, which is what
        /// _IsLegal in LicenseCollection relies on.
        /// </summary>
        public bool IsSigned()
        {
            return
                _lsStatus == LicenseStatus.SignedValid ||
                _lsStatus == LicenseStatus.SignedInvalid ||
                _lsStatus == LicenseStatus.SignedBadComputerID;
        }

        public bool IsFull()
        {
            return _lrData.LicenseOptions.HaveOption("PRO_FULL");
        }

        public bool HaveOption(string strRole)
        {
            return _lrData.LicenseOptions.HaveOption(strRole);
        }

        /// <summary>
        /// Every key compares other against this, so the order is descending: product code
        /// (case-insensitive), then higher numeric Status, then higher option Weight, then the
        /// later DateIssued. Licenses that tie on all four keys compare equal even when their IDs
        /// differ.
        /// </summary>
        public int CompareTo(License other)
        {
            int iReturn =
                string.Compare(
                    other._lrData.ProductCode,
                    _lrData.ProductCode,
                    StringComparison.OrdinalIgnoreCase);

            if (iReturn == 0)
            {
                iReturn = (int)other.Status - (int)this.Status;
                if (iReturn == 0)
                {
                    iReturn =
                        other._lrData.LicenseOptions.Weight -
                        _lrData.LicenseOptions.Weight;
                    if (iReturn == 0)
                    {
                        iReturn =
                            DateTime.Compare(
                                other._lrData.DateIssued,
                                _lrData.DateIssued);
                    }
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Hands out a clone so callers do not receive the internal record reference.
        /// </summary>
        public ILicenseRecord ExtractRecord()
        {
            return (ILicenseRecord)_lrData.Clone();
        }

        /// <summary>
        /// Produces text of the form "&lt;options&gt; - &lt;yyyy-MM-dd issue date&gt;
        /// (&lt;status&gt;)", passing options and status through LicenseSpace.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbData = new StringBuilder();

            sbData.Append(_lrData.LicenseOptions.ToString().LicenseSpace());
            sbData.Append(" - ");
            sbData.Append(this.DateIssued.ToString("yyyy-MM-dd"));
            sbData.Append(" (");
            sbData.Append(this.Status.ToString().LicenseSpace());
            sbData.Append(")");
            return sbData.ToString();
        }

        /// <summary>
        /// Overwrites any existing file (append is false) with the same UTF-8 XML that
        /// MakeCertificate produces.
        /// </summary>
        public void SaveAs(string strFileName)
        {
            using (StreamWriter twTarget = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                Storage_SaveTo(twTarget);
            }
        }

        /// <summary>
        /// When bEncoded is set, the XML is converted to Base64 from its UTF-8 bytes and broken
        /// into 80-character lines. Each CRLF insert adds two characters, so the step is 82. For
        /// 200 Base64 characters, breaks go in at 80 and then 162, giving lines of 80, 80 and 40.
        /// </summary>
        public string MakeCertificate(bool bEncoded)
        {
            StringBuilder sbData = new StringBuilder();

            using (StringWriter twTarget = new StringWriter(sbData))
            {
                Storage_SaveTo(twTarget);
            }

            if (bEncoded)
            {
                var bytesBuff = Encoding.UTF8.GetBytes(sbData.ToString());
                sbData.Length = 0;
                sbData.Append(Convert.ToBase64String(bytesBuff));
                for (int i = 80; i < sbData.Length; i += 82)
                {
                    sbData.Insert(i, "\r\n");
                }
            }

            return sbData.ToString();
        }

        /// <summary>
        /// The order matters: Sign needs the record that Check has finalised, and Validate needs
        /// the signature to set Status.
        /// </summary>
        public static License CreateLicense(ILicenseRecord lrData, bool bShipping, string strPrivateKey)
        {
            License licReturn = new License(lrData, bShipping);
            licReturn.Sign(strPrivateKey);
            licReturn.Validate();

            return licReturn;
        }

        /// <summary>
        /// File and XML exceptions are not caught here; _LoadLicense in LicenseCollection depends
        /// on IOException reaching it so that it can retry.
        /// </summary>
        public static License FromFile(string strFileName)
        {
            License licReturn = new License();
            using (FileStream fsTarget =
                new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (StreamReader srFile =
                new StreamReader(fsTarget, Encoding.UTF8, true))
            {
                licReturn.Storage_LoadFrom(srFile);
            }

            licReturn.Validate();
            return licReturn;
        }

        /// <summary>
        /// Returns null for a null or empty certificate and for any exception raised while parsing
        /// or validating. Callers therefore get either a fully validated license or null.
        /// </summary>
        public static License FromCertificate(string strCertificate, bool bEncoded)
        {
            License licReturn = null;

            if (string.IsNullOrEmpty(strCertificate))
            {
                return licReturn;
            }

            // When Base64 decoding fails, the original string is parsed as plain XML.
            try
            {
                if (bEncoded)
                {
                    // if it's a bad encoding we're just going to assume its decoded
                    try
                    {
                        byte[] bytesBuff = Convert.FromBase64String(strCertificate);
                        strCertificate = Encoding.UTF8.GetString(bytesBuff);
                    }
                    catch
                    { }
                }

                licReturn = new License();
                using (StringReader srCertificate = new StringReader(strCertificate))
                {
                    licReturn.Storage_LoadFrom(srCertificate);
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
        /// Records that do not implement ILicenseRecordInt are written with only the Version
        /// attribute and the Signature entry.
        /// </summary>
        private void Storage_SaveTo(TextWriter twTarget)
        {
            XmlWriter xwTarget = null;

            try
            {
                ILicenseRecordInt liData = _lrData as ILicenseRecordInt;

                XmlWriterSettings xwsSettings
                    = new XmlWriterSettings();
                xwsSettings.Indent = true;
                xwsSettings.CloseOutput = false;
                // Fragment conformance lets the single License element be written without a
                // document wrapper. CloseOutput false leaves twTarget for the caller's using block
                // to dispose.
                xwsSettings.ConformanceLevel = ConformanceLevel.Fragment;
                xwTarget = XmlWriter.Create(twTarget, xwsSettings);

                xwTarget.WriteStartElement("License");
                xwTarget.WriteAttributeString(
                    "Version",
                    _lrData.Version.ToString(CultureInfo.InvariantCulture));

                if (liData != null)
                {
                    liData.WriteXML(xwTarget);
                }

                LicenseHelper.WriteEntry(
                    xwTarget,
                    "Signature",
                    _strSignature);

                xwTarget.WriteEndElement();
            }
            finally
            {
                if (xwTarget != null)
                {
                    xwTarget.Flush();
                    xwTarget.Close();

                    xwTarget = null;
                }
            }
        }

        /// <summary>
        /// Scans every node and reacts only to elements named License. Each one replaces _lrData
        /// with a fresh record for its Version; a missing or unparsable Version gives 0. The record
        /// then reads its own content and the signature.
        /// </summary>
        private void Storage_LoadFrom(TextReader trSource)
        {
            XmlReader xrSource = null;

            try
            {
                XmlReaderSettings xrsSettings = new XmlReaderSettings();
                xrsSettings.IgnoreWhitespace = true;
                xrSource = XmlReader.Create(trSource, xrsSettings);


                while (xrSource.Read())
                {
                    switch (xrSource.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xrSource.Name == "License")
                            {
                                string strVersion = xrSource.GetAttribute("Version");

                                int iVersion = 0;
                                int.TryParse(strVersion, out iVersion);
                                _lrData = LicenseHelper.CreateRecord(iVersion);

                                ILicenseRecordInt sciData = _lrData as ILicenseRecordInt;
                                if (sciData != null)
                                {
                                    sciData.ReadXML(xrSource, out _strSignature);
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            break;
                        case XmlNodeType.Text:
                            break;
                    }
                }
            }
            finally
            {
                if (xrSource != null)
                {
                    xrSource.Close();
                    xrSource = null;
                }
            }
        }

        /// <summary>
        /// The signature covers only MakeValidationString, so fields left out of that string can
        /// change without breaking verification. Records without ILicenseRecordInt leave the
        /// signature empty.
        /// </summary>
        private void Sign(string strPrivateKey)
        {
            ILicenseRecordInt liData
                = _lrData as ILicenseRecordInt;
            if (liData != null)
            {
                _strSignature
                    = LicenseHelper.CreateSignature(
                        _lrData.Version,
                        strPrivateKey,
                        liData.MakeValidationString());
            }
        }

        /// <summary>
        /// Status is decided in steps, and later steps override earlier ones. It starts as
        /// Unsigned; a failed verification gives BadSignature; a verified license becomes
        /// SignedValid. It is lowered to SignedInvalid when expired or when no option is valid. A
        /// ComputerID that differs from the local machine ID, compared case-insensitively, sets
        /// SignedBadComputerID, even over SignedInvalid.
        /// </summary>
        private void Validate()
        {
            ILicenseRecordInt liData =
                    _lrData as ILicenseRecordInt;

            _lsStatus = LicenseStatus.Unsigned;

            if (!string.IsNullOrEmpty(_strSignature) && liData != null)
            {
                if (
                    LicenseHelper.VerifySignature(
                        _lrData.Version,
                        _strSignature,
                        liData.MakeValidationString()))
                {
                    _lsStatus = LicenseStatus.SignedValid;

                    if (this.HasExpired() ||
                        _lrData.LicenseOptions
                        .Count(
                            licenseOption =>
                                licenseOption.IsValid()) == 0)
                    {
                        _lsStatus = LicenseStatus.SignedInvalid;
                    }

                    // An empty ComputerID skips the machine check.
                    if (!string.IsNullOrEmpty(_lrData.ComputerID) &&
                        (string.Compare(
                            _lrData.ComputerID,
                            Local.MachineID.Local.ID,
                            StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        _lsStatus = LicenseStatus.SignedBadComputerID;
                    }
                }
                else
                {
                    _lsStatus = LicenseStatus.BadSignature;
                }
            }
        }

        /// <summary>
        /// A shipping license must carry LITE or FREE and is forced to an empty ID and quantity 1.
        /// Any other license gets a new GUID when its ID is empty, so IsShipping stays false for
        /// it, and it must have at least one valid option.
        /// </summary>
        private void Check(bool bShipping)
        {
            if (bShipping)
            {
                if (!_lrData.LicenseOptions.HaveOption("LITE") &&
                    !_lrData.LicenseOptions.HaveOption("FREE"))
                {
                    throw new ArgumentException("Shipping license must be LITE or FREE");
                }

                _lrData.ID = Guid.Empty;
                _lrData.Quantity = 1;
            }
            else
            {
                if (_lrData.ID == Guid.Empty)
                {
                    _lrData.ID = Guid.NewGuid();
                }

                if (_lrData.LicenseOptions.Count(licenseOption => licenseOption.IsValid()) == 0)
                {
                    throw new ArgumentException("License has no valid options");
                }
            }
        }
    }
}
