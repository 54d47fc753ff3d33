namespace WelmeLio.Core.Text.Comparing.FuzzyMatch
{
    /// <summary>
    /// Longest common subsequence problem
    /// </summary>
    internal enum LcsDirection
    {
        /// <summary>
        /// The numbering makes NorthWest equal to North | West.
        /// </summary>
        None = 0,
        North = 1,
        West = 2,
        NorthWest = 3
    }
}
