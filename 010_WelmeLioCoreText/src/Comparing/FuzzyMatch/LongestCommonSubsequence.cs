/*
 * Scores how alike two strings are with a longest-common-subsequence table that rewards runs of
 * consecutive matching characters, then walks the table back to recover the subsequence. It
 * returns the subsequence together with the score divided by the product of the two lengths, so
 * identical strings score 1.0. Blank input yields an empty string and 0.0.
 */
using System;

namespace WelmeLio.Core.Text.Comparing.FuzzyMatch {

    public static class
    LongestCommonSubsequenceExtensions
    {
        public static Tuple<string, double>
        LongestCommonSubsequence(
            this string input,
            string comparedTo,
            bool caseSensitive = false
            )
        {
            if (string.IsNullOrWhiteSpace(input) || string.IsNullOrWhiteSpace(comparedTo))
                return new Tuple<string, double>(string.Empty, 0.0d);

            if (!caseSensitive)
            {
                // When case is ignored, the returned subsequence is built from this lowered copy,
                // so it comes back in lower case.
                input = input.ToLower();
                comparedTo = comparedTo.ToLower();
            }

            int input_size = input.Length;
            int comparedTo_size = comparedTo.Length;

            int[,] comparisonArray = new int[input_size + 1, comparedTo_size + 1]; // +1 due to the empty string represented by 0
            LcsDirection[,] directionArray = new LcsDirection[input_size + 1, comparedTo_size + 1]; // +1 due to the empty string represented by 0
            // Written only for match cells and reset to 0 when a neighbour wins, so a run counts
            // only unbroken diagonal matches.
            int[,] comboArray = new int[input_size + 1, comparedTo_size + 1]; // length of the current run of matching chars

            //initialize the first values
            for (int i = 0; i <= input_size; i++) { comparisonArray[i, 0] = 0; directionArray[i, 0] = LcsDirection.North; }
            for (int j = 0; j <= comparedTo_size; j++) { comparisonArray[0, j] = 0; directionArray[0, j] = LcsDirection.West; }

            //build the matrix
            for (int i = 1; i <= input_size; i++)
            {
                for (int j = 1; j <= comparedTo_size; j++)
                {
                    if (input[i - 1].Equals(comparedTo[j - 1]))
                    {
                        int iCount = comboArray[i - 1, j - 1];

                        // Adding (n+1)^2 - n^2 = 2n+1 makes a run of n matches worth n squared:
                        // "abc" against "abc" gains 1, 3 and 5 for a total of 9, while "abc"
                        // against "axc" gains only 1 and 1 for a total of 2.
                        comparisonArray[i, j] = comparisonArray[i - 1, j - 1] + Square(iCount + 1) - Square(iCount);

                        directionArray[i, j] = LcsDirection.NorthWest;

                        comboArray[i, j] = iCount + 1;
                    }
                    else
                    {
                        comparisonArray[i, j] = comparisonArray[i - 1, j - 1];

                        directionArray[i, j] = LcsDirection.None;
                    }

                    // Neighbours replace the cell on ties, and west is checked last, so it wins
                    // over both north and the diagonal.
                    if (comparisonArray[i - 1, j] >= comparisonArray[i, j])
                    {
                        comparisonArray[i, j] = comparisonArray[i - 1, j];
                        directionArray[i, j] = LcsDirection.North;

                        comboArray[i, j] = 0;
                    }

                    if (comparisonArray[i, j - 1] >= comparisonArray[i, j])
                    {
                        comparisonArray[i, j] = comparisonArray[i, j - 1];
                        directionArray[i, j] = LcsDirection.West;

                        comboArray[i, j] = 0;
                    }
                }
            }

            int l = input_size;
            int k = comparedTo_size;

            string strLCS = string.Empty;
            double dblScore = comparisonArray[l, k];

            // Steps diagonally past matched characters, prepending each one, and otherwise moves
            // along the recorded direction until it reaches the origin.
            while (l > 0 || k > 0)
            {
                if (directionArray[l, k] == LcsDirection.NorthWest)
                {
                    l--;
                    k--;

                    strLCS = input[l] + strLCS;
                }
                else if (directionArray[l, k] == LcsDirection.North)
                    l--;
                else if (directionArray[l, k] == LcsDirection.West)
                    k--;
            }

            // For the examples above: 9 / (3 * 3) = 1.0 and 2 / 9 ≈ 0.22.
            dblScore = dblScore / (input_size * comparedTo_size);

            return new Tuple<string, double>(strLCS, dblScore);
        }

        private static int
        Square (
            int p
            )
        {
            return p * p;
        }

    }

}
