/*
 * Pairs a locale record with its signature and a status worked out from them. Create clones a
 * record, signs it and then checks the signature. FromFile and FromCertificate parse the XML
 * written by Storage_SaveTo and then run Validate. The record is cloned on the way in and again by
 * ExtractRecord, so later changes to either of those copies never reach the locale. The XML is a
 * Locale element holding a Version attribute, the record's own entries and a closing Signature
 * entry.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Format.XML;
using WelmeLio.ApplicationCore.Boot.Product.Location.Helper;
using WelmeLio.ApplicationCore.Boot.Product.Location.Constants;
using WelmeLio.ApplicationCore.Boot.Product.Location.Record;
using System.Xml;

namespace WelmeLio.ApplicationCore.Boot.Product.Location
{
    public class Locale
    {
        /// <summary>
        /// Shared instance built on first use by Empty.
        /// </summary>
        private static Locale _localeEmpty;

        private LocaleRecord _lrData;

        private string _strSignature = string.Empty;

        private LocaleStatus _lsStatus;

        /// <summary>
        /// Cloning detaches the locale from the caller's record. Check then fills a missing ID and
        /// rejects a record with no places. The status stays at its default until Validate runs.
        /// </summary>
        private Locale(LocaleRecord lrData)
        {
            _lrData = (LocaleRecord)lrData.Clone();
            Check();
        }

        /// <summary>
        /// Serves both Empty and the loaders as a starting point; its SignedValid status lasts only
        /// for Empty, because the loaders call Validate afterwards.
        /// </summary>
        private Locale()
        {
            _lrData = new LocaleRecord();
            _lsStatus = LocaleStatus.SignedValid;
        }

        public static Locale Empty
        {
            get
            {
                if (_localeEmpty == null)
                {
                    _localeEmpty = new Locale();
                }
                return _localeEmpty;
            }
        }

        public string this[string strKey]
        {
            get
            {
                return _lrData.LocalePlaces[strKey]?.Value;
            }
        }

        public Guid ID
        {
            get
            {
                return _lrData.ID;
            }
        }

        public int Version
        {
            get
            {
                return _lrData.Version;
            }
        }

        public string Issuer
        {
            get
            {
                return _lrData.Issuer;
            }
        }

        public DateTime DateIssued
        {
            get
            {
                return _lrData.DateIssued;
            }
        }

        public DateTime? DateExpires
        {
            get
            {
                return _lrData.DateExpires;
            }
        }

        /// <summary>
        /// Measured against the local clock and truncated toward zero: 1.9 days left gives 1, and
        /// 1.5 days past expiry gives -1.
        /// </summary>
        public int? DaysToExpire
        {
            get
            {
                if (_lrData.DateExpires.HasValue)
                {
                    return (int)(_lrData.DateExpires.Value - DateTime.Now).TotalDays;
                }
                return null;
            }
        }

        public LocalePlace GetPlace(string strKey)
        {
            return _lrData.LocalePlaces[strKey];
        }

        public string GetPlaceValue(string strKey, string defaultValue = null)
        {
            LocalePlace lcPlace = _lrData.LocalePlaces[strKey];
            if (lcPlace != null)
            {
                return lcPlace.Value;
            }
            return defaultValue;
        }

        public bool HavePlace(string strKey)
        {
            return _lrData.LocalePlaces.HavePlace(strKey);
        }

        public LocaleStatus Status
        {
            get
            {
                return _lsStatus;
            }
        }

        /// <summary>
        /// A signed locale with no places still counts as signed; only BadSignature and Unsigned
        /// return false.
        /// </summary>
        public bool IsSigned()
        {
            return _lsStatus == LocaleStatus.SignedValid || _lsStatus == LocaleStatus.SignedInvalid;
        }

        public LocaleRecord ExtractRecord()
        {
            return (LocaleRecord)_lrData.Clone();
        }

        public void SaveAs(string strFileName)
        {
            using (StreamWriter streamWriter = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                Storage_SaveTo(streamWriter);
            }
        }

        /// <summary>
        /// When bEncoded is set, the XML text is encoded as UTF-8, converted to Base64 and broken
        /// into lines of 80 characters.
        /// </summary>
        public string MakeCertificate(bool bEncoded)
        {
            StringBuilder sbCertificate = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(sbCertificate))
            {
                Storage_SaveTo(stringWriter);
            }

            if (bEncoded)
            {
                byte[] byXmlContent = Encoding.UTF8.GetBytes(sbCertificate.ToString());
                sbCertificate.Length = 0;
                sbCertificate.Append(Convert.ToBase64String(byXmlContent));

                // Each CRLF insert adds two characters, so the next break position is 82 further
                // on. For 200 Base64 characters, breaks go in at 80 and 162, the length ends at
                // 204, and the loop stops at 244.
                for (int i = 80; i < sbCertificate.Length; i += (80 + 2))
                {
                    sbCertificate.Insert(i, "\r\n");
                }
            }

            return sbCertificate.ToString();
        }

        /// <summary>
        /// Sign uses the given private key but Validate checks against the fixed public key, so the
        /// status tells whether the two belong together.
        /// </summary>
        public static Locale Create(LocaleRecord lrData, string strPrivateKey)
        {
            Locale localeOutput = new Locale(lrData);

            localeOutput.Sign(strPrivateKey);
            localeOutput.Validate();

            return localeOutput;
        }

        /// <summary>
        /// Read and parse exceptions reach the caller here, unlike in FromCertificate.
        /// </summary>
        public static Locale FromFile(string strFileName)
        {
            Locale licenseOutput = new Locale();

            using (StreamReader streamReader = new StreamReader(strFileName, Encoding.UTF8, true))
            {
                licenseOutput.Storage_LoadFrom(streamReader);
            }

            licenseOutput.Validate();

            return licenseOutput;
        }

        /// <summary>
        /// Returns null for a null or empty input and for any exception thrown while parsing or
        /// validating. If bEncoded is set but the text is not valid Base64, the decode failure is
        /// ignored and the text is parsed as plain XML.
        /// </summary>
        public static Locale FromCertificate(string strCertificate, bool bEncoded)
        {
            Locale licenseOutput = null;

            if (string.IsNullOrEmpty(strCertificate))
            {
                return licenseOutput;
            }

            try
            {
                if (bEncoded)
                {
                    try
                    {
                        byte[] byContent = Convert.FromBase64String(strCertificate);
                        strCertificate = Encoding.UTF8.GetString(byContent);
                    }
                    catch
                    {

                    }
                }

                licenseOutput = new Locale();
                using (StringReader osrFileReader = new StringReader(strCertificate))
                {
                    licenseOutput.Storage_LoadFrom(osrFileReader);
                }

                licenseOutput.Validate();

            }

            catch (Exception)
            {
                licenseOutput = null;
            }


            return licenseOutput;
        }

        /// <summary>
        /// Fragment conformance writes no XML declaration. CloseOutput false leaves the caller's
        /// writer open for its own using block to dispose.
        /// </summary>
        private void Storage_SaveTo(TextWriter twTarget)
        {
            XmlWriter xmlWriter = null;

            try
            {
                //Create the XmlWriterSettings.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.CloseOutput = false;
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                xmlWriter = XmlWriter.Create(twTarget, settings);


                xmlWriter.WriteStartElement("Locale");

                xmlWriter.WriteAttributeString("Version", _lrData.Version.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // The record's entries and places are written before the Signature entry. That
                // order puts the signature inside Locale, which is where the record's ReadXML
                // picks it up.
                _lrData.WriteXML(xmlWriter);

                LocaleHelper.WriteEntry(xmlWriter, "Signature", _strSignature);
                
                xmlWriter.WriteEndElement();
            }
            finally
            {
                if (xmlWriter != null)
                {
                    xmlWriter.Flush();
                    xmlWriter.Close();
                    xmlWriter = null;
                }
            }
        }

        /// <summary>
        /// Scans for the Locale element, and the record's ReadXML then consumes everything up to
        /// that element's end tag and returns the signature. A missing or non-numeric Version
        /// attribute gives version 0 through TryParse. With no Locale element, the constructor's
        /// empty record and empty signature remain, so Validate reports Unsigned.
        /// </summary>
        private void Storage_LoadFrom(TextReader trSource)
        {
            XmlReader xmlReader = null;
            string strCurrentName = string.Empty;
            string strCurrentValue = string.Empty;

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;

                xmlReader = XmlReader.Create(trSource, settings);

                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:

                            if (xmlReader.Name == "Locale")
                            {
                                string strVersion = xmlReader.GetAttribute("Version");
                                int.TryParse(strVersion, out int intVersion);
                                _lrData = LocaleHelper.CreateRecord(intVersion);
                                _lrData.ReadXML(xmlReader, out _strSignature);
                            }

                            break;
                        case XmlNodeType.EndElement:
                            strCurrentName = strCurrentValue = string.Empty;
                            break;
                        case XmlNodeType.Text:
                            break;
                    }
                }
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                    xmlReader = null;
                }
            }
        }

        /// <summary>
        /// The signature covers the normalized string from MakeValidationString, not the XML text.
        /// </summary>
        private void Sign(string strPrivateKey)
        {
            _strSignature = LocaleHelper.CreateSignature(_lrData.Version, strPrivateKey, _lrData.MakeValidationString());
        }

        /// <summary>
        /// The status starts as Unsigned and stays so when there is no signature. A verified
        /// signature gives SignedValid, or SignedInvalid when there are no places, and a failed
        /// check gives BadSignature. Expiry dates play no part here.
        /// </summary>
        private void Validate()
        {
            _lsStatus = LocaleStatus.Unsigned;

            bool bSignatureOkay = false;
            if (!string.IsNullOrEmpty(_strSignature))
            {
                bSignatureOkay = LocaleHelper.VerifySignature(_lrData.Version, _strSignature, _lrData.MakeValidationString());
                if (bSignatureOkay)
                {
                    _lsStatus = LocaleStatus.SignedValid;

                    if (_lrData.LocalePlaces.Count == 0)
                    {
                        _lsStatus = LocaleStatus.SignedInvalid;
                        return;
                    }
                }
                else
                {
                    _lsStatus = LocaleStatus.BadSignature;
                    return;
                }
            }
        }

        /// <summary>
        /// Called only from the record-taking constructor, so Create throws ArgumentException for a
        /// record without places before any signing happens.
        /// </summary>
        private void Check()
        {
            if (_lrData.ID == Guid.Empty)
            {
                _lrData.ID = Guid.NewGuid();
            }

            if (_lrData.LocalePlaces.Count == 0)
            {
                throw new ArgumentException("Locale has no valid options");
            }
        }
    }
}
