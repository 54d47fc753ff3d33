/*
 * Splits input into one cell per line. Characters are buffered until ProcessCRNL reports a line
 * end, and then the line's text is yielded followed by a null row marker, so a row never holds
 * more than one cell. A CR LF or LF CR pair counts as one break, and a blank line yields only a
 * null. For example "a\r\n\r\nb" gives "a", null, null, "b", null.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Parsing.Constant;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Simplest parser, returns each LineFeed as a separate cell
    /// </summary>
    public class CellParserLine : CellParser
    {
        /// <summary>
        /// The maximum size of a cell. Anything larger throws an exception.
        /// </summary>
        protected readonly int MaxCellSize;

        public CellParserLine()
        {
            // The default limit is 131072 characters (128 × 1024).
            MaxCellSize = 131072;
        }

        public CellParserLine(int maxCellSize)
        {
            MaxCellSize = ParserConstants.CleanMaxCellSizeChars(maxCellSize);
        }

        /// <summary>
        /// Process the given cell
        /// </summary>
        /// <param name="textReader"></param>
        /// <returns></returns>
        public override IEnumerable<string> ProcessCells(TextReader textReader)
        {
            StringBuilder sbCell = new StringBuilder();
            bool bValid;

            InitState();
            for (char c = ReadChar(textReader); BufferValid; c = ReadChar(textReader))
            {
                if (c != ParserConstants.NullChar)
                {
                    if (c == 0xFFFF)
                        c = '\uFFFD';

                    // The limit is checked before each character is handled, line breaks included,
                    // so the exception comes when a character arrives after the buffer already
                    // holds more than MaxCellSize characters.
                    if (sbCell.Length > MaxCellSize)
                        throw new Exceptions.MaxCellSizeException(string.Format("{0} encountered a cell over {1} characters", GetType().Name, MaxCellSize), sbCell.Length);

                    if (ProcessCRNL(c, false, out bValid))
                    {
                        if (bValid)
                        {
                            // A blank line leaves the buffer empty, so only the row marker is
                            // yielded for it.
                            if (sbCell.Length > 0)
                            {
                                yield return sbCell.ToString();
                                sbCell.Length = 0;
                            }

                            yield return null;
                        }
                    }
                    else
                        sbCell.Append(c);
                }
            }

            // Input that ends without a line break still yields its last line and closes that row.
            // If the input ends with a break, the buffer is empty here and nothing more is
            // yielded.
            if (sbCell.Length > 0)
            {
                yield return sbCell.ToString();
                sbCell.Length = 0;
                yield return null;
            }

            // Records whether the last character read was a line break, which TrailingLine
            // reports.
            ProcessEndOfFile();
        }
    } // CellParserLine
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
