using WelmeLio.Core.Text.Parsing.Constant;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Basic class that all Separator parsers use.
    /// </summary>
    public abstract class CellParserDelimeter : CellParser
    {
        /// <summary>
        /// The maximum size of a cell. Anything larger throws an exception.
        /// </summary>
        protected readonly int MaxCellSize;

        /// <summary>
        /// The delimiters that the given parser checks for.
        /// </summary>
        protected readonly DelimeterSet Tokens;

        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="tokenSet"></param>
        protected CellParserDelimeter(DelimeterSet tokenSet)
        {
            // Takes a copy of the set, so later changes to the caller's set do not affect this
            // parser.
            Tokens = new DelimeterSet(tokenSet);
            // Default cap of 131072 chars (128K) when no size is given.
            MaxCellSize = 131072;
        }

        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="tokenSet"></param>
        protected CellParserDelimeter(DelimeterSet tokenSet, int maxCellSize)
        {
            Tokens = new DelimeterSet(tokenSet);
            // The requested size passes through CleanMaxCellSizeChars and is not used as given.
            MaxCellSize = ParserConstants.CleanMaxCellSizeChars(maxCellSize);
        }
    } // CellParserDelimiter
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
