/*
 * Holds the limits used to size a parser cell and the whitespace and line-break characters that
 * parsers test against, plus helpers that clamp a requested cell size into range.
 */
using System;


namespace WelmeLio.Core.Text.Parsing.Constant
{
    public static class ParserConstants
    {
        #region Cell Size Public Properties
        public const int MIN_CELL_SIZE_KB = 1;
        public const int MAX_CELL_SIZE_KB = 1024;
        public const int DEFAULT_CELL_SIZE_KB = 128;
        public const int CELL_SIZE_BASE = 1024;

        /// <summary>
        /// Sizes in characters are CELL_SIZE_BASE times the KB figure, which gives 1024, 1048576
        /// and 131072.
        /// </summary>
        public const int MIN_CELL_SIZE = CELL_SIZE_BASE * MIN_CELL_SIZE_KB;
        public const int MAX_CELL_SIZE = CELL_SIZE_BASE * MAX_CELL_SIZE_KB;
        public const int MAX_CELL_SIZE_DEFAULT = CELL_SIZE_BASE * DEFAULT_CELL_SIZE_KB;
        #endregion

        #region Parser Characters
        public const char NullChar = '\0';
        public const char TAB = '\t';
        public const char SPACE = ' ';
        public const char CR = '\r';
        public const char NL = '\n';
        #endregion

        /// <summary>
        /// Clamps a KB count into 1..1024, so 0 gives 1 and 5000 gives 1024.
        /// </summary>
        public static int CleanMaxCellSize(int maxCellSizeKb)
        {
            maxCellSizeKb = Math.Max(MIN_CELL_SIZE_KB, maxCellSizeKb);
            maxCellSizeKb = Math.Min(MAX_CELL_SIZE_KB, maxCellSizeKb);
            return maxCellSizeKb;
        }

        public static int ToMaxCellSizeChars(int maxCellSizeKb)
        {
            // Clamping before multiplying keeps the result within 1024..1048576, so the product
            // cannot overflow int. For example, 200 gives 204800.
            return CleanMaxCellSize(maxCellSizeKb)* CELL_SIZE_BASE;
        }

        /// <summary>
        /// Applies the same clamp to a count that is already in characters, bounded by
        /// MIN_CELL_SIZE and MAX_CELL_SIZE.
        /// </summary>
        public static int CleanMaxCellSizeChars(int maxCellSize)
        {
            maxCellSize = Math.Max(MIN_CELL_SIZE, maxCellSize);
            maxCellSize = Math.Min(MAX_CELL_SIZE, maxCellSize);
            return maxCellSize;
        }

    }
}
