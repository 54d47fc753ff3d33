using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Parsing.Constant;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Takes cells just separated by a delimiter
    /// </summary>
    public class CellParserSeparator : CellParserDelimeter
    {
        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeparator(DelimeterSet tokenSet)
            : base(tokenSet)
        { }

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeparator(DelimeterSet tokenSet, int maxCellSize)
            : base(tokenSet, maxCellSize)
        { }

        /// <summary>
        /// The main entry point into the class.  Yields every time a cell is encountered.
        /// </summary>
        /// <param name="textReader">The source text</param>
        /// <returns>A list of fields</returns>
        public override IEnumerable<string> ProcessCells(TextReader textReader)
        {
            StringBuilder sbCell = new StringBuilder();
            int intCellCount = 0;
            bool bValid;

            InitState();
            for (char c = ReadChar(textReader); BufferValid; c = ReadChar(textReader))
            {
                if (c != ParserConstants.NullChar)
                {
                    if (c == 0xFFFF)
                        c = '\uFFFD';

                    // Same cap check as the other parsers: it fires on the char after the cell
                    // first exceeds MaxCellSize.
                    if (sbCell.Length > MaxCellSize)
                        throw new MaxCellSizeException(string.Format("{0} encountered a cell over {1} characters", GetType().Name, MaxCellSize), sbCell.Length);

                    if (c == Tokens.FieldSeparate)
                    {
                        // After a separator, a following CR or LF is always taken as a new line
                        // break.
                        ResetCRNL();
                        yield return sbCell.ToString();
                        sbCell.Length = 0;
                        intCellCount++;
                    }
                    else if (ProcessCRNL(c, false, out bValid))
                    {
                        if (bValid)
                        {
                            // Unlike the line parser, a line end always emits the current cell,
                            // even empty, so "a,\n" gives "a", "" and then null.
                            yield return sbCell.ToString();
                            sbCell.Length = 0;
                            yield return null;
                            intCellCount = 0;
                        }
                    }
                    else
                        sbCell.Append(c);
                }
            }

            // A trailing empty field at end of input with no line break is kept, so "a," gives
            // "a" and "" as "a,\n" does.
            if (sbCell.Length > 0 || intCellCount > 0)
            {
                yield return sbCell.ToString();
                sbCell.Length = 0;
                intCellCount++;
            }

            if (intCellCount > 0)
                yield return null;

            ProcessEndOfFile();
        }
    } // CellParserSeparator
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
