using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Parsing.Constant;
using WelmeLio.Core.TextTable.Exceptions;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Parses an input file with fixed width values in the columns
    /// </summary>
    public class CellParserFixedWidth : CellParser
    {
        private readonly FixedWidthColumnCollection _columnCollection;

        /// <summary>
        /// Constructor
        /// </summary>
        public CellParserFixedWidth()
        {
            _columnCollection = new FixedWidthColumnCollection();
        }

        /// <summary>
        /// Constructor with pre-setup column positions
        /// </summary>
        /// <param name="enumColumnPositions">The enumerator to column positions</param>
        public CellParserFixedWidth(IEnumerable<int> enumColumnPositions)
        {
            _columnCollection = new FixedWidthColumnCollection(enumColumnPositions);
        }

        /// <summary>
        /// The columns in the data
        /// </summary>
        public FixedWidthColumnCollection ColumnPositions { get { return _columnCollection; } }

        /// <summary>
        /// Process the given cell
        /// </summary>
        /// <param name="textReader"></param>
        /// <returns></returns>
        public override IEnumerable<string> ProcessCells(TextReader textReader) 
        {
            StringBuilder sbCell = new StringBuilder();
            Int32 intTextColumn = 0;
            Int32 intCellCount = 0;
            char c;
            Boolean bValid;

            InitState();
            // End column of the first cell; with no positions configured, GetInRange is asked for
            // values up to Int32.MaxValue.
            Int32 intStopColumn = _columnCollection.GetInRange(intCellCount, Int32.MaxValue);
            for (c = ReadChar(textReader); BufferValid; c = ReadChar(textReader))
            {
                if (c != ParserConstants.NullChar)
                {
                    // 0xFFFF is a noncharacter; it is replaced with U+FFFD so it never reaches a
                    // cell.
                    if (c == 0xFFFF)
                        c = '\uFFFD';

                    if (ProcessCRNL(c, false, out bValid))
                    {
                        if (bValid)
                        {
                            // The last cell of a line is emitted only when non-empty, so short
                            // lines give fewer cells and blank lines give only the row marker.
                            if (sbCell.Length > 0)
                            {
                                sbCell.Trim();
                                yield return sbCell.ToString();
                                sbCell.Length = 0;
                            }

                            // A null marks the end of a row; cell index and text column restart
                            // for the next line.
                            yield return null;
                            intCellCount = 0;
                            intStopColumn = _columnCollection.GetInRange(intCellCount, Int32.MaxValue);
                            intTextColumn = 0;
                        }
                        continue;
                    }

                    sbCell.Append(c);
                    // Text column counts characters after the line start, so a tab counts as one
                    // column. Once it reaches the stop column the cell is closed, trimmed and
                    // emitted.
                    if ((++intTextColumn) >= intStopColumn)
                    {
                        sbCell.Trim();
                        yield return sbCell.ToString();
                        sbCell.Length = 0;
                        intCellCount++;
                        intStopColumn = _columnCollection.GetInRange(intCellCount, Int32.MaxValue);
                    }
                }
            }

            if (sbCell.Length > 0)
            {
                sbCell.Trim();
                yield return sbCell.ToString();
                sbCell.Length = 0;
                intCellCount++;
            }

            // A row marker is added only when the last line had no break; the counter is cleared
            // only by a line break, so after one it stays zero.
            if (intCellCount > 0)
                yield return null;

            ProcessEndOfFile();
        }

        /// <summary>
        /// Given the maximum number of lines to check, go thru a given input stream to detect
        /// where the text columns break.  A column is reported where a non-space character
        /// follows whitespace in more than 95% of the inspected lines.
        /// </summary>
        /// <param name="textReader">The stream to be processed</param>
        /// <param name="intLines">The maximum number of lines to inspect</param>
        /// <returns>Columns that pass our detection</returns>
        public List<int> DetectColumns(TextReader textReader, int intLines)
        {
            List<int> lintColumns = new List<int>();
            char c;
            Boolean bValid;
            Int32 intRow = 0;
            Dictionary<Int32, Int32> dictSpace = new Dictionary<int, int>();
            Dictionary<Int32, Int32> dictNonSpace = new Dictionary<int, int>();
            bool bLastSpace = false;
            int intColumn = 0;

            // Reads char by char; Read returns -1 at end, which casts to 0xFFFF and ends the loop,
            // so a real U+FFFF in the text also stops detection.
            for (c = (char)textReader.Read(); c != 0xFFFF; c = (char)textReader.Read())
            {
                if (c != ParserConstants.NullChar)
                {
                    if (ProcessCRNL(c, false, out bValid))
                    {
                        // The swallowed second half of a CR/LF pair neither counts as a row nor
                        // resets the column.
                        if (!bValid)
                            continue;

                        intColumn = 0;
                        intRow++;
                        // Stops after intLines line breaks; a final line without a break is
                        // scanned but not counted in intRow.
                        if (intRow >= intLines)
                            break;

                        continue;
                    }

                    if (Char.IsWhiteSpace(c))
                    {
                        Int32 intSpaceCount;
                        // Only the first whitespace of a run is counted; dictSpace is filled but
                        // never read here.
                        if (!bLastSpace)
                        {
                            dictSpace.TryGetValue(intColumn, out intSpaceCount);
                            dictSpace[intColumn] = intSpaceCount + 1;
                        }

                        bLastSpace = true;
                    }
                    else
                    {
                        Int32 intSpaceCount;
                        // Records each column where text starts right after whitespace. bLastSpace
                        // is not reset at line start, so column 0 counts only when the previous
                        // line ended in whitespace.
                        if (bLastSpace)
                        {
                            dictNonSpace.TryGetValue(intColumn, out intSpaceCount);
                            dictNonSpace[intColumn] = intSpaceCount + 1;
                        }

                        bLastSpace = false;
                    }

                    intColumn++;
                }
            }

            foreach(KeyValuePair<Int32, Int32> kvp in dictNonSpace)
            {
                // Needs more than 95% of counted rows, e.g. 20 rows need at least 20 hits since
                // 19/20 = 0.95 is not enough. With no line break intRow is 0 and the division
                // gives infinity, so every start column is reported.
                if(kvp.Value / (float)intRow > 0.95)
                    lintColumns.Add(kvp.Key);
            }   

            lintColumns.Sort();

            return lintColumns;
        }

        /// <summary>
        /// Opens a file to analyze text colums
        /// </summary>
        /// <param name="strFileName">The file to analyze</param>
        /// <param name="intLines">The maximum number of lines to check</param>
        /// <returns>The sorted starting columns that were detected</returns>
        public static List<Int32> AutoDetectColumns(string strFileName, int intLines)
        {
            CellParserFixedWidth parserFixed = new CellParserFixedWidth();

            // Uses the system default encoding but lets a byte order mark override it, with a 64K
            // read buffer.
            using (TextReader textReader = new StreamReader(strFileName, System.Text.Encoding.Default, true, 65536))
                return parserFixed.DetectColumns(textReader, intLines);
        }

        public static List<Int32> AutoDetectColumns(TextReader textReader, int intLines)
        {
            CellParserFixedWidth parserFixed = new CellParserFixedWidth();

            return parserFixed.DetectColumns(textReader, intLines);
        }
    } // CellParserFixedWidth
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
