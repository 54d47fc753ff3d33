using System;

namespace WelmeLio.Core.Text.Comparing.FuzzyMatch {

    /// <summary>
    /// Edit distance where inserting, deleting or substituting one character counts as one step.
    /// Swapping two neighbouring characters can also cost one step.
    /// </summary>
    public static class
    LevenshteinDistanceExtensions
    {
        /// <summary>
        /// Calculates the Levenshtein distance between the first input string and a second string.
        /// </summary>
        public static int
        LevenshteinDistance(
            this string input,
            string comparedTo,
            bool caseSensitive = false
            )
        {
            // Null, empty or all-whitespace input on either side returns -1. Callers must treat a
            // negative result as "not compared", not as a distance.
            if (
                string.IsNullOrWhiteSpace(input)
                || string.IsNullOrWhiteSpace(comparedTo)
                )
            {
                return -1; // Invalid comparison values result in an invalid comparison score.
            }

            if (!caseSensitive)
            {
                // Case folding uses ToLower, which follows the current culture.
                input = input.ToLower();
                comparedTo = comparedTo.ToLower();
            }

            int inputLength = input.Length;
            int comparedToLength = comparedTo.Length;
            // Cell [i,j] holds the distance between the first i characters of input and the first
            // j of comparedTo. The extra row and column stand for the empty prefixes.
            int[,] comparisonArray = new int[inputLength + 1, comparedToLength + 1];

            //initialize the beginning values
            for (int i = 0; i <= inputLength; comparisonArray[i, 0] = i++);
            for (int j = 0; j <= comparedToLength; comparisonArray[0, j] = j++);

            //build the matrix
            for (int i = 1; i <= inputLength; i++)
            {
                Char cInput = input[i - 1];

                for (int j = 1; j <= comparedToLength; j++)
                {
                    Char cCompare = comparedTo[j - 1];
                    int cost = cInput == cCompare ? 0 : 1;

                    int vDeletion = comparisonArray[i - 1, j] + 1;
                    int vInsertion = comparisonArray[i, j - 1] + 1;
                    int vSubstitution = comparisonArray[i - 1, j - 1] + cost;

                    int distance = FindMinimum(vDeletion, vInsertion, vSubstitution);

                    //the following detects a simple transposition of two chars
                    if (i > 1 && j > 1)
                    {
                        // A swap costs one step only when both cross pairs match. "ab" against
                        // "ba" gives trans = 0 + 1 = 1, which is below the plain minimum of 2.
                        int trans = comparisonArray[i - 2, j - 2] + 1;

                        if (input[i - 2] != comparedTo[j - 1])
                            trans++;

                        if (input[i - 1] != comparedTo[j - 2])
                            trans++;

                        if (distance > trans)
                            distance = trans;
                    }

                    comparisonArray[i, j] = distance;
                }
            }

            //return last element which represents distance between input and comparedTo values
            return comparisonArray[inputLength, comparedToLength];
        }

        //Function to find the minimum value among three values.
        private static int
        FindMinimum(params int[] p)
        {
            // Never null here, because the params array is built at the call site.
            if (p == null)
                return int.MinValue;

            int min = int.MaxValue;

            for (int i = 0; i < p.Length; i++)
            {
                if (min > p[i])
                    min = p[i];
            }
            return min;
        }

    }

}
