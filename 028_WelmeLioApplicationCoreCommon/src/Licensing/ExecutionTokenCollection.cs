/*
 * Keeps the execution tokens stored as *.token files in the user's License directory, holding them
 * in memory as a sorted list along with their earliest and latest issue dates. Construction seeds
 * that directory from the application's License directory, loads every file, drops all but one
 * valid token and then computes the dates, in that order. AddExecutionToken saves a new token to
 * disk and then reloads the whole list from the directory instead of inserting the token directly.
 * File names come from the issue date, and loading deletes any file that fails to load or
 * validate, or whose name doesn't match its token.
 */
using WelmeLio.ApplicationCore.Common.Licensing.Record;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace WelmeLio.ApplicationCore.Common.Licensing
{
    public class ExecutionTokenCollection : IEnumerable<ExecutionToken>
    {
        private readonly ExecutionContextCommon _eccOwner;
        private readonly string                 _strExecutionTokenDirectory;
        /// <summary>
        /// Kept sorted by ExecutionToken's own ordering through _Add, and rebuilt from scratch from
        /// disk by each _LoadTokens call.
        /// </summary>
        private readonly List<ExecutionToken>   _lstExecutionTokens = new List<ExecutionToken>();
        /// <summary>
        /// Null while the list is empty; _UpdateDates recomputes both dates after every reload.
        /// </summary>
        private DateTimeOffset?                 _oldestToken = null;
        private DateTimeOffset?                 _newestToken = null;

        internal ExecutionTokenCollection(ExecutionContextCommon eccOwner)
        {
            string strSourceDir;

            _eccOwner                   = eccOwner;
            strSourceDir                = _eccOwner.AppDataPath + Path.DirectorySeparatorChar + "License";
            _strExecutionTokenDirectory = _eccOwner.UserDataPath + Path.DirectorySeparatorChar + "License";

            // Created before copying because _CopyApplicationTokens returns without copying when
            // the target directory does not exist.
            Directory.CreateDirectory(_strExecutionTokenDirectory);
            _CopyApplicationTokens(strSourceDir, _strExecutionTokenDirectory);
            _LoadTokens();
            // Purging runs only here, so tokens added later through AddExecutionToken stay in the
            // list until the collection is constructed again.
            _PurgeOlder();
            _UpdateDates();
        }

        public DateTimeOffset? OldestToken { get { return _oldestToken; } }

        public DateTimeOffset? NewestToken { get { return _newestToken; } }

        public int Count { get { return _lstExecutionTokens.Count; } }

        public ExecutionToken this[int intIndex] { get { return _lstExecutionTokens[intIndex]; } }

        #region Interface - IEnumerable<ExecutionToken>

        public IEnumerator<ExecutionToken> GetEnumerator()
        {
            return _lstExecutionTokens.GetEnumerator() as IEnumerator<ExecutionToken>;
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstExecutionTokens.GetEnumerator() as IEnumerator;
        }

        #endregion

        /// <summary>
        /// Shipping licenses are valid without any token. Otherwise tokens are asked in list order
        /// and the first answer other than Unknown decides; an empty list, or Unknown from every
        /// token, gives Unknown.
        /// </summary>
        internal LicenseValidationStatus GetLicenseStatus(License license)
        {
            int intListIndex;
            LicenseValidationStatus   lvsStatus;

            if (license.IsShipping())
            {
                return LicenseValidationStatus.Valid;
            }

            lvsStatus    = LicenseValidationStatus.Unknown;
            intListIndex = 0;
            while(intListIndex < _lstExecutionTokens.Count)
            {
                lvsStatus = _lstExecutionTokens[intListIndex].GetLicenseStatus(license);
                if(lvsStatus != LicenseValidationStatus.Unknown)
                {
                    return lvsStatus;
                }
                intListIndex++;
            }

            return lvsStatus;
        }

        /// <summary>
        /// Returns null when the certificate yields no token or the token is invalid; otherwise
        /// returns the token passed through AddExecutionToken.
        /// </summary>
        public ExecutionToken AddCertificate(string strCertificate)
        {
            ExecutionToken etToken = ExecutionToken.FromCertificate(strCertificate, true);

            if(etToken != null)
            {
                return AddExecutionToken(etToken);
            }

            return null;
        }

        internal ExecutionToken AddExecutionToken(ExecutionToken executionToken)
        {
            if(executionToken.IsValid() == true)
            {
                // The name depends only on the issue date, so tokens issued on the same day map to
                // the same file.
                string strSaveAs = _MakeFileName(executionToken);

                // A failed save is only logged; the method still reloads and returns the token,
                // but the reload reads only what is on disk, so a token whose save failed may be
                // missing from the list.
                try {
                    executionToken.SaveAs(strSaveAs);
                } catch(Exception errExc) {
                    AppLog.Output.WriteError("Saving '" + strSaveAs + "'", "Execution Token", errExc);
                }

                // Reload, then dates, then the owner's LoadLicenses: anything that call reads from
                // this collection already reflects the new file.
                _LoadTokens();
                _UpdateDates();
                _eccOwner.LoadLicenses();

                return executionToken;
            }
            return null;
        }

        /// <summary>
        /// Builds directory + separator + issue date as yyyy-MM-dd + .token; _LoadTokens compares
        /// each existing file path against this, ignoring case, to decide which files to keep.
        /// </summary>
        private string _MakeFileName(ExecutionToken executionToken)
        {
            StringBuilder sbFilename = new StringBuilder();

            sbFilename.Append(_strExecutionTokenDirectory);
            sbFilename.Append(Path.DirectorySeparatorChar);
            sbFilename.Append(executionToken.DateIssued.ToString("yyyy-MM-dd"));
            sbFilename.Append(".token");
            return sbFilename.ToString();
        }

        /// <summary>
        /// Each guard returns silently: an empty path, identical source and target, or a missing
        /// directory means nothing is copied.
        /// </summary>
        private void _CopyApplicationTokens(string pathFrom, string pathTo)
        {
            if(string.IsNullOrEmpty(pathFrom))
            {
                return;
            }

            if(string.IsNullOrEmpty(pathTo))
            {
                return;
            }

            if(pathFrom.Equals(pathTo))
            {
                return;
            }

            if(Directory.Exists(pathFrom) == false)
            {
                return;
            }

            if(Directory.Exists(pathTo) == false)
            {
                return;
            }

            try {
                string[] astrFilenames  = Directory.GetFiles(pathFrom, "*.token");
                string   strTargetFile;

                foreach(string strFile in astrFilenames)
                {
                    strTargetFile = Path.Combine(pathTo, Path.GetFileName(strFile));
                    // Overwrite is off, so a token already present in the user directory is never
                    // replaced by the application's copy; the exception that raises is caught and
                    // logged below, which also ends the loop.
                    File.Copy(strFile, strTargetFile, false);
                }
            } catch(Exception errExc) {
                AppLog.Output.WriteError("From '" + pathFrom + "' to '" + pathTo + "'", "Copy Tokens", errExc);
            }
        }

        private void _LoadTokens()
        {
            string[] astrFilenames = Directory.GetFiles(_strExecutionTokenDirectory, "*.token");
            bool   bProcessed;

            _lstExecutionTokens.Clear();
            foreach(string strFileName in astrFilenames)
            {
                // Stays true unless the token is kept; true means the file is deleted below, which
                // covers null results, load exceptions, invalid tokens and misnamed files.
                bProcessed = true;
                ExecutionToken et = null;

                try {
                    et = _LoadToken(strFileName, 10);
                    if(et != null)
                    {
                        string strNewFilename = _MakeFileName(et);
                        // The name check uses the full path from GetFiles, so a file is kept only
                        // under the exact name _MakeFileName gives its issue date; a copied file
                        // named any other way is deleted.
                        if(et.IsValid()==true && strFileName.Equals(strNewFilename, StringComparison.InvariantCultureIgnoreCase)==true)
                        {
                            _Add(et);
                            bProcessed = false;
                            AppLog.Output.WriteInformation("Loaded - " + et.Status + ": " + et.DateIssued.ToString("O") + " - " + et.DateExpires.ToString("O"), "Execution Token");
                        }
                    }
                } catch(Exception errExc) {
                    AppLog.Output.WriteError("Importing '" + strFileName + "'", "Execution Token", errExc);
                }

                if(bProcessed==true)
                {
                    try {
                        AppLog.Output.WriteWarning( (et!=null) ? "Removing - " + et.Status + ": " + et.DateIssued.ToString("O") + " - " + et.DateExpires.ToString("O") : "Removing '" + strFileName + "'", "Execution Token");
                        File.Delete(strFileName);
                    } catch(Exception errExc) {
                        AppLog.Output.WriteError("Removing '" + strFileName + "'", "Execution Token", errExc);
                    }

                }
            }
        }

        /// <summary>
        /// Keeps only the first valid token in list order and removes every other one, valid or
        /// not, deleting its file. Example: [A invalid, B valid, C valid] removes A at index 0,
        /// keeps B and moves to index 1, then removes C, leaving [B].
        /// </summary>
        private void _PurgeOlder()
        {
            int intListIndex = 0;
            bool bNewer = false;

            while(intListIndex < _lstExecutionTokens.Count)
            {
                ExecutionToken et = _lstExecutionTokens[intListIndex];

                if(bNewer==false && _lstExecutionTokens[intListIndex].IsValid())
                {
                    bNewer=true;
                    intListIndex++;
                    continue;
                }

                // Removing without advancing the index lets the next token slide into the same
                // position, so none is skipped.
                _lstExecutionTokens.RemoveAt(intListIndex);
                // Rebuilding the name from the token finds the loaded file, because _LoadTokens
                // kept only tokens whose path equals this name.
                string strFilename = _MakeFileName(et);
                try {
                    AppLog.Output.WriteWarning( (et!=null) ? "Purging - " + et.Status + ": " + et.DateIssued.ToString("O") + " - " + et.DateExpires.ToString("O") : "Purging '" + strFilename + "'", "Execution Token");
                    File.Delete(strFilename);
                } catch(Exception errExc) {
                    AppLog.Output.WriteError("Purging '" + strFilename + "'", "Execution Token", errExc);
                }
            }
        }

        /// <summary>
        /// Retries only on IOException, as when another process holds the file; other exceptions
        /// reach the caller. With retryCount 10 there are up to 11 attempts and 10 sleeps of
        /// intRetry times 3 to 10 ms, between 165 and 550 ms in total, before null is returned.
        /// </summary>
        private ExecutionToken _LoadToken(string fileName, int retryCount)
        {
            int    intRetry = 0;
            ExecutionToken etLoaded;
            var random = new Random();

            while(true)
            {
                try
                {
                    etLoaded = ExecutionToken.FromFile(fileName);
                    break;
                } catch(IOException)
                {
                    if(intRetry >= retryCount
                    )
                    {
                        etLoaded = null;
                        break;
                    }
                }
                intRetry++;
                Thread.Sleep(intRetry * random.Next(3, 11));
            }

            return etLoaded;
        }

        /// <summary>
        /// Both dates stay null when the list is empty; otherwise they hold the smallest and
        /// largest DateIssued.
        /// </summary>
        private void _UpdateDates()
        {
            int intToken = 0;
            _oldestToken = null;
            _newestToken = null;

            for (; intToken < _lstExecutionTokens.Count; intToken++)
            {
                var token = _lstExecutionTokens[intToken];
                if (_oldestToken == null || token.DateIssued < _oldestToken)
                    _oldestToken = token.DateIssued;

                if (_newestToken == null || token.DateIssued > _newestToken)
                    _newestToken = token.DateIssued;
            }
        }

        /// <summary>
        /// BinarySearch uses ExecutionToken's default comparison, so that type must be comparable.
        /// On a miss it returns the bitwise complement of the insertion point, which ~ turns back
        /// so the list stays sorted; an equal token replaces the existing one and the method
        /// returns false.
        /// </summary>
        private bool _Add(ExecutionToken executionToken)
        {
            int intIndex = _lstExecutionTokens.BinarySearch(executionToken);

            if(intIndex < 0)
            {
                _lstExecutionTokens.Insert(~intIndex, executionToken);
                return true;
            }

            _lstExecutionTokens[intIndex]=executionToken;
            return false;
        }
    }
}
