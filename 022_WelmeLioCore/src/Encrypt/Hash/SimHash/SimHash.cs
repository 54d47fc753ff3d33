using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Encrypt.Hash.SimHash
{
    /// <summary>
    /// 64-bit similarity hash: each token's Murmur2 hash votes on every bit, so texts that share
    /// most tokens get fingerprints that differ in few bits.
    /// </summary>
    public static class SimHash
    {
        public static ulong Compute(IEnumerable<string> enumTokens)
        {
            int[] aintVotes = new int[64];

            foreach (string strToken in enumTokens)
            {
                if (string.IsNullOrEmpty(strToken))
                    continue;

                byte[] abData = Encoding.UTF8.GetBytes(strToken);
                ulong ulHash = Hashing.Hash_Murmur2(abData, (ulong)abData.Length, 0);
                for (int intBit = 0; intBit < 64; intBit++)
                    aintVotes[intBit] += ((ulHash >> intBit) & 1UL) != 0 ? 1 : -1;
            }

            ulong ulResult = 0;
            for (int intBit = 0; intBit < 64; intBit++)
                if (aintVotes[intBit] > 0)
                    ulResult |= 1UL << intBit;

            return ulResult;
        }

        /// <summary>
        /// Number of bits in which the two fingerprints differ.
        /// </summary>
        public static int HammingDistance(ulong ulLeft, ulong ulRight)
        {
            ulong ulDiff = ulLeft ^ ulRight;
            int intCount = 0;
            while (ulDiff != 0)
            {
                ulDiff &= ulDiff - 1;
                intCount++;
            }
            return intCount;
        }
    }
}
