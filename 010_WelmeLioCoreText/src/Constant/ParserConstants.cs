/*
 * Holds the allowed range for a cell size limit, both as a KB count of 1 to 1024 and as a
 * character count of 1024 to 1048576, with helpers that clamp into that range. ToMaxCellSizeChars
 * clamps a KB count and multiplies it by 1024, so the default of 128 gives 131072, the same as
 * MAX_CELL_SIZE_DEFAULT.
 */
using System;

namespace WelmeLio.Core.Text.Constant
{
    public static class ParserConstants
    {
        public const int MIN_CELL_SIZE_KB = 1;
        public const int MAX_CELL_SIZE_KB = 1024;
        public const int DEFAULT_CELL_SIZE_KB = 128;
        public const int CELL_SIZE_BASE = 1024;

        public const int MIN_CELL_SIZE = CELL_SIZE_BASE;
        public const int MAX_CELL_SIZE = 1048576;
        public const int MAX_CELL_SIZE_DEFAULT = 131072;

        /// <summary>
        /// Out-of-range input is clamped rather than rejected: 0 or a negative value gives 1, and
        /// 2000 gives 1024.
        /// </summary>
        public static int CleanMaxCellSize(int maxCellSizeKb)
        {
            maxCellSizeKb = Math.Max(MIN_CELL_SIZE_KB, maxCellSizeKb);
            maxCellSizeKb = Math.Min(MAX_CELL_SIZE_KB, maxCellSizeKb);

            return maxCellSizeKb;
        }

        public static int ToMaxCellSizeChars(int maxCellSizeKb)
        {
            return CleanMaxCellSize(maxCellSizeKb) * CELL_SIZE_BASE;
        }

        public static int CleanMaxCellSizeChars(int maxCellSize)
        {
            maxCellSize = Math.Max(MIN_CELL_SIZE, maxCellSize);
            maxCellSize = Math.Min(MAX_CELL_SIZE, maxCellSize);

            return maxCellSize;
        }
    }
}
