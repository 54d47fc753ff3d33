/*
 * Keeps signed, machine-bound license tokens as XML files and holds a sorted list of them loaded
 * from a token directory. An ExecutionToken works on a copy of a record. It writes the record and
 * its signature as an XML fragment, optionally Base64-encoded and wrapped, and on creation or load
 * it checks the signature, dates, license count and computer ID to set its status. When the
 * collection is built, it creates the directory and copies in token files from the license path.
 * It then reloads every *.token file, deleting those that fail or don't match their date-based
 * name, keeps only the first valid token, and records the oldest and newest issue dates. Adding a
 * certificate saves it, reloads the directory and asks the license service to reload licenses.
 */
namespace WelmeLio.ApplicationCore.Boot.Product.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using WelmeLio.Core.Architecture.Logging.Extentions;

    using WelmeLio.ApplicationCore.Boot.Local;
    using WelmeLio.ApplicationCore.Boot.Product.Extensions;
    using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
    using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
    using WelmeLio.ApplicationCore.Boot.Product.Licensing.Record;
    using WelmeLio.ApplicationCore.Boot.Services;

    public class ExecutionToken : IComparable<ExecutionToken>
    {
        /// <summary>
        /// Holds the token data: a clone of the caller's record when created, or a record built
        /// from XML when loaded.
        /// </summary>
        private ExecutionTokenRecord _lrData;
        /// <summary>
        /// Set only by Validate, so it keeps its default value until a token has been created or
        /// loaded.
        /// </summary>
        private ExecutionTokenStatus _lsStatus;
        /// <summary>
        /// An empty signature makes Validate report Unsigned without trying verification.
        /// </summary>
        private string _strSignature = string.Empty;

        /// <summary>
        /// Cloning keeps the signed data separate from the caller's record. Check runs before
        /// CreateExecutionToken signs, so a missing ID is filled in first.
        /// </summary>
        private ExecutionToken(ExecutionTokenRecord lrData)
        {
            this._lrData = (ExecutionTokenRecord)lrData.Clone();
            this.Check();
        }
        /// <summary>
        /// Used by the loaders; _lrData stays unset until Storage_LoadFrom finds an ExecutionToken
        /// element.
        /// </summary>
        private ExecutionToken()
        { }

        public Guid ID { get { return this._lrData.ID; } }
        public string ComputerID { get { return this._lrData.ComputerID; } }
        public DateTimeOffset DateIssued { get { return this._lrData.DateIssued; } }
        public DateTimeOffset? DateExpires { get { return this._lrData.DateExpires; } }
        /// <summary>
        /// Returns int.MaxValue when there is no expiry; otherwise it rounds whole days left, away
        /// from zero. Example: 2.5 days left gives 3, and half a day past expiry gives -1.
        /// </summary>
        public int DaysToExpire
        {
            get
            {
                if (!this._lrData.DateExpires.HasValue)
                {
                    return int.MaxValue;
                }
                DateTime tNow = DateTime.Now;
                TimeSpan tDays = this._lrData.DateExpires.Value - tNow;
                return (int)Math.Round(tDays.TotalDays, MidpointRounding.AwayFromZero);
            }
        }
        public ExecutionTokenStatus Status { get { return this._lsStatus; } }
        /// <summary>
        /// Delegates to the token's license list, keyed by the license ID.
        /// </summary>
        public LicenseValidationStatus GetLicenseStatus(License license) { return this._lrData.ValidationLicenses.LicenseStatus(license.ID); }
        /// <summary>
        /// Returns true for an empty sequence, and false as soon as one license ID is absent from
        /// the token.
        /// </summary>
        public bool CoversAll(IEnumerable<License> licenses)
        {
            foreach (License iLicense in licenses)
            {
                if (!this._lrData.ValidationLicenses.Contains(iLicense.ID))
                {
                    return false;
                }
            }
            return true;
        }
        public IEnumerable<ExecutionTokenLicense> TokenLicenses { get { return this._lrData.ValidationLicenses; } }
        /// <summary>
        /// Only SignedValid counts; SignedInvalid, BadSignature, SignedBadComputerID and Unsigned
        /// all return false.
        /// </summary>
        public bool IsValid() { return (this._lsStatus == ExecutionTokenStatus.SignedValid); }
        /// <summary>
        /// A token issued in the future is out of date. With no expiry it stays in date, and an
        /// expiry equal to now still passes because the test is strictly less-than.
        /// </summary>
        public bool IsInDate()
        {
            DateTimeOffset tOffsetNow = DateTimeOffset.Now;
            if (this._lrData.DateIssued > tOffsetNow)
            {
                return false;
            }
            if (!this._lrData.DateExpires.HasValue)
            {
                return true;
            }
            if (this._lrData.DateExpires.Value < tOffsetNow)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds "licenses - issue date (status)", with the date as yyyy-MM-dd and LicenseSpace
        /// applied to the license list and status text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbLog = new StringBuilder();
            sbLog.Append(this._lrData.ValidationLicenses.ToString().LicenseSpace());
            sbLog.Append(" - ");
            sbLog.Append(this.DateIssued.Date.ToString("yyyy-MM-dd"));
            sbLog.Append(" (");
            sbLog.Append(this.Status.ToString().LicenseSpace());
            sbLog.Append(")");
            return sbLog.ToString();
        }
        /// <summary>
        /// Orders by the Status enum value, highest first, and then by issue date with the newer
        /// day first. Only the date part counts, so two tokens with the same status issued on the
        /// same day compare equal.
        /// </summary>
        public int CompareTo(ExecutionToken other)
        {
            int iCompare = (int)other.Status - (int)this.Status;
            if (iCompare == 0)
            {
                iCompare = DateTimeOffset.Compare(other._lrData.DateIssued.Date, this._lrData.DateIssued.Date);
            }
            return iCompare;
        }
        /// <summary>
        /// Overwrites any existing file, writing UTF-8 text through Storage_SaveTo.
        /// </summary>
        public void SaveAs(string strFileName)
        {
            using (StreamWriter swWriter = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                this.Storage_SaveTo(swWriter);
            }
        }
        /// <summary>
        /// Encoded certificates are the Base64 of the UTF-8 XML, broken into 80-character lines.
        /// Each CRLF is inserted at 80, then every 82 characters, which allows for the two inserted
        /// characters. Example: 200 Base64 characters get breaks at 80 and 162, giving lines of 80,
        /// 80 and 40. Convert.FromBase64String ignores this whitespace when FromCertificate decodes
        /// it.
        /// </summary>
        public string MakeCertificate(bool bEncoded)
        {
            StringBuilder sbCert = new StringBuilder();
            using (StringWriter swWriter = new StringWriter(sbCert))
            {
                this.Storage_SaveTo(swWriter);
            }
            if (bEncoded)
            {
                byte[] baRaw = Encoding.UTF8.GetBytes(sbCert.ToString());
                sbCert.Length = 0;
                sbCert.Append(Convert.ToBase64String(baRaw));
                for (int iLoop = 80; iLoop < sbCert.Length; iLoop += 82)
                {
                    sbCert.Insert(iLoop, "\r\n");
                }
            }
            return sbCert.ToString();
        }
        /// <summary>
        /// Signing must come before Validate, because Validate only verifies when a signature is
        /// present. A record whose computer ID is not the local machine's still comes back, but
        /// with status SignedBadComputerID.
        /// </summary>
        public static ExecutionToken CreateExecutionToken(ExecutionTokenRecord lrData, string strPrivateKey)
        {
            ExecutionToken resToken = new ExecutionToken(lrData);
            resToken.Sign(strPrivateKey);
            resToken.Validate();
            return resToken;
        }
        /// <summary>
        /// File and XML exceptions propagate to the caller; _LoadToken relies on IOException
        /// reaching it so it can retry. The reader also detects a byte-order mark.
        /// </summary>
        public static ExecutionToken FromFile(string strFileName)
        {
            ExecutionToken resToken = new ExecutionToken();
            using (FileStream fsStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader srReader = new StreamReader(fsStream, Encoding.UTF8, true))
                {
                    resToken.Storage_LoadFrom(srReader);
                }
            }
            resToken.Validate();
            return resToken;
        }
        /// <summary>
        /// Returns null for a null or empty string and for any failure: bad Base64, bad XML or a
        /// failing verification call. A token that parses is returned whatever its status, so
        /// callers must check IsValid.
        /// </summary>
        public static ExecutionToken FromCertificate(string strCertificate, bool bEncoded)
        {
            ExecutionToken resToken = null;
            if (String.IsNullOrEmpty(strCertificate))
            {
                return resToken;
            }
            try
            {
                if (bEncoded)
                {
                    byte[] baEncoded = Convert.FromBase64String(strCertificate);
                    strCertificate = Encoding.UTF8.GetString(baEncoded);
                }
                resToken = new ExecutionToken();
                using (StringReader srReader = new StringReader(strCertificate))
                {
                    resToken.Storage_LoadFrom(srReader);
                }
                resToken.Validate();
            }
            catch (Exception)
            {
                resToken = null;
            }
            return resToken;
        }
        /// <summary>
        /// Writes an XML fragment with the record's Version attribute, the record's own entries and
        /// a Signature entry. CloseOutput is false so the caller's writer stays open and stays
        /// owned by the caller.
        /// </summary>
        private void Storage_SaveTo(TextWriter twTarget)
        {
            XmlWriter xwWriter = null;
            try
            {
                XmlWriterSettings xwSettings = new XmlWriterSettings();
                xwSettings.Indent = true;
                xwSettings.CloseOutput = false;
                xwSettings.ConformanceLevel = ConformanceLevel.Fragment;
                xwWriter = XmlWriter.Create(twTarget, xwSettings);
                xwWriter.WriteStartElement("ExecutionToken");
                xwWriter.WriteAttributeString("Version", this._lrData.Version.ToString(CultureInfo.InvariantCulture));
                this._lrData.WriteXML(xwWriter);
                LicenseHelper.WriteEntry(xwWriter, "Signature", this._strSignature);
                xwWriter.WriteEndElement();
            }
            finally
            {
                if (xwWriter != null)
                {
                    xwWriter.Flush();
                    xwWriter.Close();
                    xwWriter = null;
                }
            }
        }
        /// <summary>
        /// Each ExecutionToken element found starts a new record, using the Version attribute. A
        /// missing or non-numeric version parses as 0. The record's ReadXML reads that element's
        /// contents and hands back the stored signature.
        /// </summary>
        private void Storage_LoadFrom(TextReader trSource)
        {
            XmlReader xrReader = null;
            string strTemp = String.Empty;
            try
            {
                XmlReaderSettings xrSettings = new XmlReaderSettings();
                xrSettings.IgnoreWhitespace = true;
                xrReader = XmlReader.Create(trSource, xrSettings);
                while (xrReader.Read())
                {
                    switch (xrReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xrReader.Name == "ExecutionToken")
                            {
                                string sVersion = xrReader.GetAttribute("Version");
                                int iTemp;
                                int.TryParse(sVersion, out iTemp);
                                this._lrData = new ExecutionTokenRecord(iTemp);
                                this._lrData.ReadXML(xrReader, out this._strSignature);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            strTemp = String.Empty;
                            break;
                        case XmlNodeType.Text:
                            break;
                    }
                }
            }
            finally
            {
                if (xrReader != null)
                {
                    xrReader.Close();
                    xrReader = null;
                }
            }
        }
        /// <summary>
        /// The signature covers the record's validation string and depends on the record version
        /// and the given private key.
        /// </summary>
        private void Sign(string strPrivateKey) { this._strSignature = TokenHelper.CreateSignature(this._lrData.Version, strPrivateKey, this._lrData.MakeValidationString()); }
        /// <summary>
        /// Starts as Unsigned, becomes BadSignature if verification fails, and otherwise becomes
        /// SignedValid. It is then lowered to SignedInvalid if out of date or without licenses. A
        /// computer ID that differs, ignoring case, from the local machine ID overrides either of
        /// these with SignedBadComputerID.
        /// </summary>
        private void Validate()
        {
            this._lsStatus = ExecutionTokenStatus.Unsigned;
            if (!String.IsNullOrEmpty(this._strSignature))
            {
                bool bValid = TokenHelper.VerifySignature(this._lrData.Version, this._strSignature, this._lrData.MakeValidationString());
                if (bValid)
                {
                    this._lsStatus = ExecutionTokenStatus.SignedValid;
                    if (!this.IsInDate() || this._lrData.ValidationLicenses.Count == 0)
                    {
                        this._lsStatus = ExecutionTokenStatus.SignedInvalid;
                    }
                    if (String.Compare(this._lrData.ComputerID, MachineID.Local.ID, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        this._lsStatus = ExecutionTokenStatus.SignedBadComputerID;
                    }
                }
                else
                {
                    this._lsStatus = ExecutionTokenStatus.BadSignature;
                }
            }
        }
        /// <summary>
        /// Assigns a fresh GUID only when the record has no ID, so existing IDs are preserved.
        /// </summary>
        private void Check()
        {
            if (this._lrData.ID == Guid.Empty)
            {
                this._lrData.ID = Guid.NewGuid();
            }
        }
    }
    public class ExecutionTokenCollection : Core.Collections.Interfaces.IObservableCollectionIndexed<ExecutionToken>, IEnumerable<ExecutionToken>
    {
        private readonly AppLicenseService _licenseService;
        private readonly string _strExecutionTokenDirectory;
        /// <summary>
        /// Guards only the clear-and-rebuild of the list in _LoadTokens.
        /// </summary>
        private readonly object _syncLoad = new object();
        private readonly List<ExecutionToken> _lstExecutionTokens = new List<ExecutionToken>();
        /// <summary>
        /// Both dates are null when the list is empty; _UpdateDates recomputes them.
        /// </summary>
        private DateTimeOffset? _oldestToken;
        private DateTimeOffset? _newestToken;

        /// <summary>
        /// The order matters. The directory must exist before files are copied in, copying comes
        /// before loading so imported files are considered, purging follows loading, and the dates
        /// are computed last from the purged list.
        /// </summary>
        internal ExecutionTokenCollection(AppLicenseService licenseService)
        {
            this._licenseService = licenseService;
            this._strExecutionTokenDirectory = this._licenseService.TokenPath;
            Directory.CreateDirectory(this._strExecutionTokenDirectory);
            this._CopyApplicationTokens(this._licenseService.LicensePath, this._strExecutionTokenDirectory);
            this._LoadTokens();
            this._PurgeOlder();
            this._UpdateDates();
        }
        public DateTimeOffset? OldestToken { get { return this._oldestToken; } }
        public DateTimeOffset? NewestToken { get { return this._newestToken; } }
        public int Count { get { return this._lstExecutionTokens.Count; } }
        public ExecutionToken this[int intIndex] { get { return this._lstExecutionTokens[intIndex]; } }
        public IEnumerator<ExecutionToken> GetEnumerator() { return this._lstExecutionTokens.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this._lstExecutionTokens.GetEnumerator(); }
        /// <summary>
        /// Shipping licenses are always Valid. Otherwise the first token in sort order that reports
        /// anything other than Unknown decides the result; with no tokens, or none that know the
        /// license, the answer is Unknown.
        /// </summary>
        internal LicenseValidationStatus GetLicenseStatus(License license)
        {
            if (license.IsShipping())
            {
                return LicenseValidationStatus.Valid;
            }
            LicenseValidationStatus lsResult = LicenseValidationStatus.Unknown;
            for (int iLoop = 0; iLoop < this._lstExecutionTokens.Count; iLoop++)
            {
                lsResult = this._lstExecutionTokens[iLoop].GetLicenseStatus(license);
                if (lsResult != LicenseValidationStatus.Unknown)
                {
                    break;
                }
            }
            return lsResult;
        }
        /// <summary>
        /// Yields lazily, by index over the live list, each token whose licenses include this
        /// license ID; shipping licenses yield nothing.
        /// </summary>
        public IEnumerable<ExecutionToken> GetLicenseTokens(License license)
        {
            if (license.IsShipping())
            {
                yield break;
            }
            for (int iLoop = 0; iLoop < this._lstExecutionTokens.Count; iLoop++)
            {
                ExecutionToken iExecutionToken = this._lstExecutionTokens[iLoop];
                if (iExecutionToken.TokenLicenses.Any(tl => tl.LicenseID == license.ID))
                {
                    yield return iExecutionToken;
                }
            }
        }
        /// <summary>
        /// Expects the Base64-encoded form made by MakeCertificate(true). Returns null when
        /// decoding or parsing fails, or when the token is not valid.
        /// </summary>
        public ExecutionToken AddCertificate(string strCertificate)
        {
            ExecutionToken lTemp = ExecutionToken.FromCertificate(strCertificate, true);
            if (lTemp != null)
            {
                return this.AddExecutionToken(lTemp);
            }
            return null;
        }
        /// <summary>
        /// Only SignedValid tokens are saved. The file name comes from the issue date, so a token
        /// issued on the same day overwrites an existing file. A failed save is only logged. The
        /// list is then rebuilt from disk, so the returned token appears in it only if its file was
        /// written. No purge runs here.
        /// </summary>
        public ExecutionToken AddExecutionToken(ExecutionToken executionToken)
        {
            if (executionToken.IsValid())
            {
                string strFileName = this._MakeFileName(executionToken);
                try
                {
                    executionToken.SaveAs(strFileName);
                }
                catch (Exception ex)
                {
                    Core.Architecture.Logging.AppLog.Output.WriteError("Saving '" + strFileName + "'", "Execution Token", ex);
                }
                this._LoadTokens();
                this._UpdateDates();
                this._licenseService.LoadLicenses();
                return executionToken;
            }
            return null;
        }
        public event Core.Collections.Events.CollectionChangeEventIndexedDelegate<ExecutionToken> CollectionChanged;
        /// <summary>
        /// Raised only when there are subscribers; _Add is the only caller, always with Added.
        /// </summary>
        protected virtual void OnCollectionChanged(Core.Collections.Constant.CollectionChangeAction changeAction, int intIndex)
        {
            if (this.CollectionChanged != null)
            {
                Core.Collections.Events.CollectionChangeEventIndexedEventArgs<ExecutionToken> eData = new Core.Collections.Events.CollectionChangeEventIndexedEventArgs<ExecutionToken>(changeAction, intIndex);
                this.CollectionChanged(this, eData);
            }
        }
        /// <summary>
        /// Builds "&lt;token directory&gt;&lt;separator&gt;&lt;issue date as yyyy-MM-dd&gt;.token".
        /// _LoadTokens compares each file's path with this to reject renamed or misplaced tokens.
        /// </summary>
        private string _MakeFileName(ExecutionToken executionToken)
        {
            StringBuilder sbFileName = new StringBuilder();
            sbFileName.Append(this._strExecutionTokenDirectory);
            sbFileName.Append(Path.DirectorySeparatorChar);
            sbFileName.Append(executionToken.DateIssued.ToString("yyyy-MM-dd"));
            sbFileName.Append(".token");
            return sbFileName.ToString();
        }
        /// <summary>
        /// Does nothing if either path is empty, the two strings are identical, or either directory
        /// is missing. File.Copy does not overwrite, so an existing destination file throws. The
        /// catch logs that and skips the rest of the files.
        /// </summary>
        private void _CopyApplicationTokens(string pathFrom, string pathTo)
        {
            if (string.IsNullOrEmpty(pathFrom) || string.IsNullOrEmpty(pathTo))
            {
                return;
            }
            if (string.Equals(pathFrom, pathTo))
            {
                return;
            }
            if (!Directory.Exists(pathFrom) || !Directory.Exists(pathTo))
            {
                return;
            }
            int iLoop = 0;
            try
            {
                string[] saFiles = Directory.GetFiles(pathFrom, "*.token");
                for (iLoop = 0; iLoop < saFiles.Length; iLoop++)
                {
                    string strOld = saFiles[iLoop];
                    string strNew = Path.Combine(pathTo, Path.GetFileName(strOld));
                    File.Copy(strOld, strNew, false);
                }
            }
            catch (Exception ex)
            {
                Core.Architecture.Logging.AppLog.Output.WriteError("From '" + pathFrom + "' to '" + pathTo + "'", "Copy Tokens", ex);
            }
        }
        /// <summary>
        /// The file list is read before taking the lock, and the list is then cleared and refilled
        /// through _Add in sorted order. A file is deleted when loading gives null after retries or
        /// throws, when the token is not SignedValid, or when its path differs, ignoring case, from
        /// the name _MakeFileName derives.
        /// </summary>
        private void _LoadTokens()
        {
            int iLoop = 0;
            int iLoaded = 0;
            ExecutionToken tExecutionToken = null;
            string[] saFiles = Directory.GetFiles(this._strExecutionTokenDirectory, "*.token");
            lock (this._syncLoad)
            {
                this._lstExecutionTokens.Clear();
                for (iLoop = 0; iLoop < saFiles.Length; iLoop++)
                {
                    string fileName = saFiles[iLoop];
                    bool bDelete = true;
                    try
                    {
                        tExecutionToken = this._LoadToken(fileName, 10);
                        if (tExecutionToken != null)
                        {
                            string strExpectedFileName = this._MakeFileName(tExecutionToken);
                            if (tExecutionToken.IsValid() && string.Equals(fileName, strExpectedFileName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                this._Add(tExecutionToken);
                                iLoaded++;
                                bDelete = false;
                                Core.Architecture.Logging.AppLog.Output.WriteInformation(String.Format("Loaded - {0}: {1:O} - {2:O}", tExecutionToken.Status, tExecutionToken.DateIssued, tExecutionToken.DateExpires), "Execution Token");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Architecture.Logging.AppLog.Output.WriteError("Importing '" + fileName + "'", "Execution Token", ex);
                    }
                    if (bDelete)
                    {
                        try
                        {
                            // Logs the token's status and dates when one was loaded, otherwise
                            // just the file name.
                            if (tExecutionToken != null)
                            {
                                Core.Architecture.Logging.AppLog.Output.WriteWarning(String.Format("Removing - {0}: {1:O} - {2:O}", tExecutionToken.Status, tExecutionToken.DateIssued, tExecutionToken.DateExpires), "Execution Token");
                            }
                            else
                            {
                                Core.Architecture.Logging.AppLog.Output.WriteWarning("Removing '" + fileName + "'", "Execution Token");
                            }
                            File.Delete(fileName);
                        }
                        catch (Exception ex)
                        {
                            Core.Architecture.Logging.AppLog.Output.WriteError("Removing '" + fileName + "'", "Execution Token", ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the first valid token and removes the rest, deleting their files. After
        /// _LoadTokens every token is SignedValid, so all share a status and the sort puts the
        /// latest issue day first. Example: tokens issued on days 3, 2 and 1 keep day 3 and delete
        /// the other two files.
        /// </summary>
        private void _PurgeOlder()
        {
            bool bAdded = false;
            int iLoop = 0;
            ExecutionToken tExecutionToken = null;
            while (iLoop < this._lstExecutionTokens.Count)
            {
                tExecutionToken = this._lstExecutionTokens[iLoop];
                if (!bAdded && tExecutionToken.IsValid())
                {
                    bAdded = true;
                    iLoop++;
                }
                else
                {
                    // The index is not advanced here because RemoveAt shifts the next token into
                    // this slot.
                    this._lstExecutionTokens.RemoveAt(iLoop);
                    string strFileName = this._MakeFileName(tExecutionToken);
                    try
                    {
                        if (tExecutionToken != null)
                        {
                            Core.Architecture.Logging.AppLog.Output.WriteWarning(String.Format("Purging - {0}: {1:O} - {2:O}", tExecutionToken.Status, tExecutionToken.DateIssued, tExecutionToken.DateExpires), "Execution Token");
                        }
                        else
                        {
                            Core.Architecture.Logging.AppLog.Output.WriteWarning("Purging '" + strFileName + "'", "Execution Token");
                        }
                        File.Delete(strFileName);
                    }
                    catch (Exception ex)
                    {
                        Core.Architecture.Logging.AppLog.Output.WriteError("Purging '" + strFileName + "'", "Execution Token", ex);
                    }
                }
            }
        }
        /// <summary>
        /// Retries only on IOException, such as a file locked by another process; other exceptions
        /// go to _LoadTokens' catch. With retryCount 10 there are up to 11 attempts, each retry
        /// waiting iTry times a random 3 to 10 ms. The third retry, for example, waits 9 to 30 ms.
        /// Returns null when the retries run out.
        /// </summary>
        private ExecutionToken _LoadToken(string fileName, int retryCount)
        {
            int iTry = 0;
            Random rRandomise = new Random();
            ExecutionToken tExecutionToken = null;
            while (true)
            {
                try
                {
                    tExecutionToken = ExecutionToken.FromFile(fileName);
                    break;
                }
                catch (IOException)
                {
                    if (iTry >= retryCount)
                    {
                        tExecutionToken = null;
                        break;
                    }
                    iTry++;
                    System.Threading.Thread.Sleep(iTry * rRandomise.Next(3, 11));
                }
            }
            return tExecutionToken;
        }
        /// <summary>
        /// A linear scan for the earliest and latest DateIssued; both stay null for an empty list.
        /// </summary>
        private void _UpdateDates()
        {
            int iLoop = 0;
            ExecutionToken tExecutionToken = null;
            this._oldestToken = null;
            this._newestToken = null;
            for (iLoop = 0; iLoop < this._lstExecutionTokens.Count; iLoop++)
            {
                tExecutionToken = this._lstExecutionTokens[iLoop];
                if (!this._oldestToken.HasValue || tExecutionToken.DateIssued < this._oldestToken)
                {
                    this._oldestToken = tExecutionToken.DateIssued;
                }
                if (!this._newestToken.HasValue || tExecutionToken.DateIssued > this._newestToken)
                {
                    this._newestToken = tExecutionToken.DateIssued;
                }
            }
        }
        /// <summary>
        /// BinarySearch uses CompareTo and relies on the list already being sorted. A negative
        /// result is the complement of the insertion point, so inserting there keeps the order. An
        /// equal token (same status and same issue day) replaces the existing entry, returns false
        /// and raises no event.
        /// </summary>
        private bool _Add(ExecutionToken executionToken)
        {
            int iFind = this._lstExecutionTokens.BinarySearch(executionToken);
            if (iFind < 0)
            {
                this._lstExecutionTokens.Insert(~iFind, executionToken);
                this.OnCollectionChanged(Core.Collections.Constant.CollectionChangeAction.Added, ~iFind);
                return true;
            }
            this._lstExecutionTokens[iFind] = executionToken;
            return false;
        }
    }
}
