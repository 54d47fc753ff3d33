using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Common.Location.Constants;
using WelmeLio.ApplicationCore.Common.Location.Helper;
using WelmeLio.ApplicationCore.Common.Location.Record;

namespace WelmeLio.ApplicationCore.Common.Location
{
    /// <summary>
    /// Holds a private copy of a LocaleRecord and its signature. Status is recomputed by Validate
    /// on every public creation path, so it reflects the signature as created or loaded.
    /// </summary>
    public class Locale
    {
        private LocaleRecord _lrData;

        private LocaleStatus _lsStatus;
        private string _strSignature = string.Empty;


        #region Constructors

        /// <summary>
        /// Clones the record so the caller's later edits cannot change the data that gets signed.
        /// Check runs on the clone, so a filled-in ID never reaches the caller's object.
        /// </summary>
        private Locale(LocaleRecord lrData)
        {
            _lrData = (LocaleRecord)lrData.Clone();
            Check();
        }

        /// <summary>
        /// Used only by the loaders, which set _lrData from storage before calling Validate.
        /// </summary>
        private Locale()
        {
        }
        #endregion


        /// <summary>
        /// Gets the value of the license place specified
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public string this[string strKey]
        {
            get
            {
                // Null both when the key is absent and when the place holds a null value.
                var licensePlace = _lrData.LocalePlaces[strKey];
                return licensePlace?.Value;
            }
        }

        public Guid ID => _lrData.ID;


        public int Version => _lrData.Version;

        public string Issuer => _lrData.Issuer;

        public DateTime DateIssued => _lrData.DateIssued;

        public DateTime? DateExpires => _lrData.DateExpires;

        public int? DaysToExpire
        {
            get
            {
                if (_lrData.DateExpires.HasValue)
                {
                    DateTime dtExpire = _lrData.DateExpires.Value;
                    // The cast truncates toward zero: 36 hours left gives 1, and 12 hours past
                    // expiry gives 0 rather than -1.
                    return (int)(dtExpire - DateTime.Now).TotalDays;
                }

                return null;
            }
        }

        public LocalePlace GetPlace(string strKey)
        {
            return _lrData.LocalePlaces[strKey];
        }

        /// <summary>
        /// Get the value of a license place from its key. If it is not present returns the default value supplied.
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetPlaceValue(string strKey, string defaultValue = null)
        {
            var licensePlace = _lrData.LocalePlaces[strKey];

            return licensePlace != null ? licensePlace.Value : defaultValue;
        }

        /// <summary>
        /// Checks to see if a place key is present in the license. Will not check if it has valid form of value only
        /// that it is in the license.
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public bool HavePlace(string strKey)
        {
            return _lrData.LocalePlaces.HavePlace(strKey);
        }


        /// <summary>
        /// Gets a flag for the verification of the license through the use of its signature
        /// </summary>
        public LocaleStatus Status => _lsStatus;


        public bool IsSigned()
        {
            // BadSignature and Unsigned both return false. SignedInvalid means the signature
            // verified but the record has no places.
            return _lsStatus == LocaleStatus.SignedValid || _lsStatus == LocaleStatus.SignedInvalid;
        }


        public LocaleRecord ExtractRecord()
        {
            // Returns a copy so callers cannot alter the signed data behind this object.
            return (LocaleRecord)_lrData.Clone();
        }

        #region File Storage

        /// <summary>
        /// Save this license to as file using the file name.
        /// </summary>
        /// <param name="strFileName"></param>
        public void SaveAs(string strFileName)
        {
            using (StreamWriter swOutput = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                Storage_SaveTo(swOutput);
            }
        }

        /// <summary>
        /// Create a certificate that is this license.
        /// </summary>
        /// <param name="bEncoded"></param>
        /// <returns></returns>
        public string MakeCertificate(bool bEncoded)
        {
            StringBuilder sb = new StringBuilder();

            using (StringWriter sw = new StringWriter(sb))
            {
                Storage_SaveTo(sw);
            }

            // if encoded then turn into a base 64 text block
            if (bEncoded)
            {
                byte[] codeBuffer = Encoding.UTF8.GetBytes(sb.ToString());
                sb.Length = 0;
                sb.Append(Convert.ToBase64String(codeBuffer));
                // Breaks the base64 text into 80-character lines. The step is 82 because each
                // earlier insert adds the two characters of "\r\n". For 200 characters, breaks go
                // at 80 and 162, giving lines of 80, 80 and 40. At exactly 160 characters no
                // trailing break is added. Convert.FromBase64String skips these line breaks when
                // reading the text back.
                for (int i = 80; i < sb.Length; i += 82)
                {
                    sb.Insert(i, "\r\n");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Creates a license with the specified options and sign it.
        /// </summary>
        /// <param name="lrData">Data to be used to create the license</param>
        /// <param name="strPrivateKey">Private key to  sign the license with.</param>
        /// <returns></returns>
        public static Locale Create(LocaleRecord lrData, string strPrivateKey)
        {
            Locale l = new Locale(lrData);
            // Sign must run before Validate so Status reflects the new signature. The constructor
            // throws ArgumentException when the record has no places.
            l.Sign(strPrivateKey);
            l.Validate();
            return l;
        }

        /// <summary>
        /// Loads a license form a file
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static Locale FromFile(string strFileName)
        {
            Locale l = new Locale();

            // true lets a byte order mark override the UTF-8 default.
            using (StreamReader sr = new StreamReader(strFileName, Encoding.UTF8, true))
            {
                l.Storage_LoadFrom(sr);
            }
            l.Validate();
            return l;
        }

        /// <summary>
        /// Loads a license from a string of license data. Can be either xml or base 64 text format.
        /// </summary>
        /// <param name="strCertificate"></param>
        /// <param name="bEncoded"></param>
        /// <returns></returns>
        public static Locale FromCertificate(string strCertificate, bool bEncoded)
        {
            Locale l = null;

            // Null or empty input yields null without parsing.
            if (string.IsNullOrEmpty(strCertificate))
                return l;

            try
            {
                // if encoded then decode into a xml data string so its not a base64 string
                if (bEncoded)
                {
                    // If the text is not valid base64, the original string is parsed as XML, so
                    // bEncoded true still accepts plain XML.
                    try
                    {
                        // calling Convert.FromBase64String on a string that is not base64 
                        // can throw so catch it and ignore it
                        byte[] codeBuffer = Convert.FromBase64String(strCertificate);
                        strCertificate = Encoding.UTF8.GetString(codeBuffer);
                    }
                    catch { }
                }

                // try to load the license from the string
                l = new Locale();
                using (StringReader sw = new StringReader(strCertificate))
                {
                    l.Storage_LoadFrom(sw);
                }

                // validate license
                l.Validate();
            }
            catch (Exception)
            {
                // if it fails then that string is not a valid certificate so return null
                l = null;
            }

            return l;
        }
        #endregion

        #region Private methods
        private void Storage_SaveTo(TextWriter twTarget)
        {
            XmlWriter xmlWriter = null;
            try
            {
                XmlWriterSettings options = new XmlWriterSettings();
                options.Indent = true;
                // CloseOutput false leaves the caller's writer open for its own using block.
                // Fragment level writes no XML declaration.
                options.CloseOutput = false;
                options.ConformanceLevel = ConformanceLevel.Fragment;

                xmlWriter = XmlWriter.Create(twTarget, options);
                xmlWriter.WriteStartElement("Locale");
                // Invariant culture so int.TryParse in Storage_LoadFrom reads the same digits
                // back.
                xmlWriter.WriteAttributeString("Version", _lrData.Version.ToString(CultureInfo.InvariantCulture));

                _lrData.WriteXML(xmlWriter);

                LocaleHelper.WriteEntry(xmlWriter, "Signature", _strSignature);

                xmlWriter.WriteEndElement();
            }
            finally
            {
                if (xmlWriter != null)
                {
                    // Flush before Close so everything buffered reaches the target writer.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                    xmlWriter = null;
                }
            }
        }


        private void Storage_LoadFrom(TextReader trSource)
        {
            XmlReader xmlReader = null;

            try
            {
                XmlReaderSettings options = new XmlReaderSettings();
                options.IgnoreWhitespace = true;

                xmlReader = XmlReader.Create(trSource, options);
                while (xmlReader.Read())
                {
                    // process each of the keys found in the license file
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlReader.Name == "Locale")
                            {
                                // may return null attribute or non number
                                string strVersion = xmlReader.GetAttribute("Version");
                                int version;
                                // A missing or non-numeric Version attribute leaves version at 0,
                                // and that value is passed to CreateRecord.
                                int.TryParse(strVersion, out version);
                                _lrData = LocaleHelper.CreateRecord(version);

                                // ReadXML consumes up to the Locale end element. If several Locale
                                // elements appear, the last one replaces the earlier ones.
                                _lrData.ReadXML(xmlReader, out _strSignature);
                            }
                            break;
                        default:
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


        private void Sign(string strPrivateKey)
        {
            // The signed text covers the ID, issuer, dates, and each place's value and expiry.
            // Place keys are not part of it.
            _strSignature = LocaleHelper.CreateSignature(_lrData.Version, strPrivateKey, _lrData.MakeValidationString());
        }

        private void Validate()
        {
            // Starts as Unsigned, which is the result when the signature is null or empty.
            _lsStatus = LocaleStatus.Unsigned;

            if (!string.IsNullOrEmpty(_strSignature))
            {
                if (LocaleHelper.VerifySignature(_lrData.Version, _strSignature, _lrData.MakeValidationString()))
                {
                    _lsStatus = LocaleStatus.SignedValid;

                    //Empty license is not valid
                    if (_lrData.LocalePlaces.Count == 0)
                    {
                        _lsStatus = LocaleStatus.SignedInvalid;
                        return;
                    }
                }
                else
                {
                    _lsStatus = LocaleStatus.BadSignature;
                }
            }
        }

        private void Check()
        {
            // Runs before Sign, so a generated ID becomes part of the signed text. The record
            // constructor always assigns an ID, so this applies only when a caller has set ID to
            // Guid.Empty.
            if (_lrData.ID == Guid.Empty)
            {
                _lrData.ID = Guid.NewGuid();
            }
            if (_lrData.LocalePlaces.Count == 0)
            {
                throw new ArgumentException("Locale has no valid options");
            }
        }
        #endregion
    }
}
