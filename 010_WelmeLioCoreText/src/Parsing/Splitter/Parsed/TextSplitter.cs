/*
 * Base for character-driven splitters. Split wraps the source in a StringReader and forwards
 * whatever the subclass's ProcessText yields. ProcessCRNL lets subclasses treat a CR+LF or LF+CR
 * pair as one line break while counting CR and LF characters. TextSplitterBreak builds on this to
 * cut text wherever IsBreak is true, optionally emitting the break characters, empty pieces, and
 * null markers at line ends.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Interface;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace WelmeLio.Core.Text.Parsing.Splitter.Parsed
{
    public abstract class TextSplitter : ISplitter
    {
        public abstract IEnumerable<string> ProcessText(TextReader textReader);

        protected TextSplitter() { }

        private bool _wasCompleted = false;
        public bool WasCompleted { get { return _wasCompleted; } }

        /// <summary>
        /// The counters are never reset, so they add up over every Split on the same instance.
        /// </summary>
        private int _intCRCount = 0;
        public int CRCount { get { return _intCRCount; } }

        private int _intNLCount = 0;
        public int NLCount { get { return _intNLCount; } }

        /// <summary>
        /// Null, empty or whitespace-only input yields nothing and leaves WasCompleted false.
        /// WasCompleted becomes true only once the caller has enumerated every piece.
        /// </summary>
        public IEnumerable<string> Split(string strSource)
        {
            _wasCompleted = false;
            if (string.IsNullOrWhiteSpace(strSource))
            {
                yield break;
            }
            using (StringReader stringReader = new StringReader(strSource))
            {
                foreach (string strItem in ProcessText(stringReader))
                {
                    yield return strItem;
                }
            }
            _wasCompleted = true;
        }

        private char _cLastCRNL=(char)0;
        private bool _bAlt = false;
        /// <summary>
        /// Returns true for any CR or LF and counts it. bValid is true when the character starts a
        /// line break and false for the second half of a mixed pair. For \r\n\r\n, bValid runs
        /// true, false, true, false; for \n\n both are true, which gives an empty line.
        /// </summary>
        protected bool ProcessCRNL(char cProcess, out bool bValid)
        {
            bValid = false;
            if ((cProcess == '\r') || (cProcess == '\n'))
            {
                if (cProcess == '\r')
                {
                    _intCRCount++;
                }
                else
                {
                    _intNLCount++;
                }
                if (_cLastCRNL == (char)0)
                {
                    bValid = true;
                    _bAlt = false;
                }
                else if ((_cLastCRNL == cProcess) || _bAlt)
                {
                    bValid = true;
                    _bAlt = false;
                }
                else
                {
                    _bAlt = true;
                }
                _cLastCRNL = cProcess;
                return true;
            }
            // Any other character clears the pair tracking, so a newline after text always starts
            // a fresh break.
            _cLastCRNL = (char)0;
            return false;
        }

        /// <summary>
        /// Forgets the last line-break character so the next CR or LF is treated as the start of a
        /// new break.
        /// </summary>
        protected void ResetCRNL()
        {
            _cLastCRNL = (char)0;
        }

    }

    /// <summary>
    /// Cuts text at characters for which IsBreak is true. ReturnBreak decides, per character,
    /// whether the break itself is emitted as a one-character string.
    /// </summary>
    public abstract class TextSplitterBreak : TextSplitter
    {
        private readonly bool _returnBreakChar;
        private readonly bool _includeEmpty;

        protected abstract bool IsBreak(char charTest);
        protected abstract bool ReturnBreak(char charTest);
        protected TextSplitterBreak(bool returnBreakChar, bool includeEmpty)
        {
            _returnBreakChar = returnBreakChar;
            _includeEmpty = includeEmpty;
        }

        public bool ReturnBreakChar { get { return _returnBreakChar; } }

        public bool IncludeEmpty { get { return _includeEmpty; } }

        /// <summary>
        /// Emits pieces in reading order, with a null after each line break and after the last line
        /// that produced pieces. With TextSplitterSpace defaults, the text a b\nc gives a, b, null,
        /// c, null.
        /// </summary>
        public override IEnumerable<string> ProcessText(TextReader textReader)
        {
            StringBuilder sbText = new StringBuilder();
            bool bLastBreak = false;
            int intParaCount = 0;
            char cProcess = (char)textReader.Read();
            bool bValid;
            // Read returns -1 at the end, and that casts to the char 0xFFFF which ends the loop.
            while (cProcess != unchecked((char)(-1)))
            {
                // NUL characters are dropped without touching any state.
                if (cProcess != (char)0)
                {
                    bLastBreak = false;
                    // Line breaks are tested before IsBreak, so CR and LF never reach IsBreak,
                    // even when it accepts whitespace.
                    if (ProcessCRNL(cProcess, out bValid))
                    {   //  CR, NL or CR+NL
                        if (bValid)
                        {
                            if (sbText.Length > 0)
                            {
                                yield return sbText.ToString();
                                sbText.Length = 0;
                            }
                            // A null marker follows every counted break, blank lines included, and
                            // resets the count of pieces since the last marker.
                            yield return null;
                            intParaCount = 0;
                        }
                    }
                    else if (IsBreak(cProcess))
                    {
                        // With includeEmpty set, two breaks in a row give an empty piece between
                        // them; without it, that gap is skipped.
                        if (_includeEmpty || sbText.Length > 0)
                        {
                            ResetCRNL();
                            yield return sbText.ToString();
                            sbText.Length = 0;
                            intParaCount++;
                        }
                        if (ReturnBreak(cProcess))
                        {
                            yield return cProcess.ToString();
                        }

                        bLastBreak = true;
                    }
                    else
                    {
                        sbText.Append(cProcess);
                    }
                }
                cProcess = (char)textReader.Read();
            }
            //  Make sure we are flushed
            if ((bLastBreak && _includeEmpty) || sbText.Length > 0)
            {
                yield return sbText.ToString();
                sbText.Length = 0;
                intParaCount++;
            }
            // A closing null marker is added only if pieces were emitted after the last line
            // break, so text that ends in a newline does not get two markers.
            if (intParaCount > 0)
            {
                yield return null;
            }
        }

    }

}
