using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.Splitter.Interface;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    /// <summary>
    /// Base for splitters that read text character by character. CR and NL handling is shared here
    /// so that CRLF, LFCR and runs like CRCRNL count consistently.
    /// </summary>
    public abstract class TextSplitter : ISplitter
    {
        private char _cLastCRNL;

        // Some text files that have mixed CRNL sequences show up with odd sequences like CRCRCRCRNL
        // This throws off the situation of wanting CRNLCRNL being removed as a set (such as for figuring out
        // if an empty removed should be returned as a line.  So... we count how many CR and NL are in the 
        // text to detect this kind of situation
        private bool _bAlt;
        private bool _wasCompleted;

        /// <summary>
        /// Return the set of strings the object is processing
        /// </summary>
        /// <param name="textReader"></param>
        /// <returns></returns>
        public abstract IEnumerable<string> ProcessText(TextReader textReader);

        /// <summary>
        /// Create the split class
        /// </summary>
        protected TextSplitter()
        {
        }

        /// <summary>
        /// See if split was completed
        /// </summary>
        public bool WasCompleted
        {
            get { return _wasCompleted; }
        }

        /// <summary>
        /// The CR and NL counts are never reset by this class, so they accumulate across Split
        /// calls on one instance.
        /// </summary>
        private int _intCRCount = 0;

        /// <summary>
        /// Return CR count
        /// </summary>
        public int CRCount
        {
            get { return _intCRCount; }
        }

        private int _intNLCount = 0;

        /// <summary>
        /// Return NL count
        /// </summary>
        public int NLCount
        {
            get { return _intNLCount; }
        }

        public IEnumerable<string> Split(string strSource)
        {
            _wasCompleted = false;

            //  blocks blank string
            if (string.IsNullOrWhiteSpace(strSource))
            {
                yield break;
            }

            using (StringReader sourceReader = new StringReader(strSource))
            {
                foreach (string str in ProcessText(sourceReader))
                {
                    yield return str;
                }
            }

            // Only reached if the caller enumerates to the end, so stopping early leaves
            // WasCompleted false.
            _wasCompleted = true;
        }

        /// <summary>
        /// Look for CRNL presence and filter out CRCRNL type situations
        /// </summary>
        /// <param name="cProcess">character to process</param>
        /// <param name="bValid">Whether to treat this CR or NL as a legitimate break</param>
        /// <returns></returns>
        protected bool ProcessCRNL(char cProcess, out bool bValid)
        {
            bValid = false;

            if (cProcess == '\r' || cProcess == '\n')
            {
                if (cProcess == '\r')
                {
                    _intCRCount++;
                }
                else
                {
                    _intNLCount++;
                }

                // (char)0 marks "no previous CR or NL". The derived ProcessText methods skip null
                // characters before calling here, so a real character cannot collide with it.
                if (_cLastCRNL == (char) 0)
                {
                    bValid = true; // first time through
                    _bAlt = false;
                }
                else if ((_cLastCRNL == cProcess) || _bAlt)
                {
                    bValid = true; // Same as last, or alternate already pending
                    _bAlt = false; // Alt processed
                }
                else
                {
                    // For example, "\r\n\r\n" gives valid, skipped, valid, skipped, which is two
                    // breaks. "\r\r\n" gives valid, valid, skipped, which is also two breaks.
                    _bAlt = true; // cCurrent != _cLastCRNL, the second half of a CRLF or LFCR pair
                }

                _cLastCRNL = cProcess;
                return true;
            }
            // Not CR or NL process
            _cLastCRNL = (char) 0;
            return false;
        }

        /// <summary>
        /// Reset this for every set of text
        /// </summary>
        protected void ResetCRNL()
        {
            _cLastCRNL = (char) 0;
        }
    }
}
