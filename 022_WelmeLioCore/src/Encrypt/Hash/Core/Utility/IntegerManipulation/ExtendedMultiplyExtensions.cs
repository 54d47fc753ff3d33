/*
 * Multiplies two unsigned integers stored as little-endian arrays of 32-bit words, keeping only as
 * many words as the longer operand has, so for n words the product is taken modulo 2^(32n).
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Encrypt.Hash.Core.Utility.IntegerManipulation
{
    internal static class ExtendedMultiplyExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static uint[] ExtendedMultiply(this IReadOnlyList<uint> operand1, IReadOnlyList<uint> operand2)
        {
            uint[] uacResult = new uint[(operand1.Count >= operand2.Count) ? operand1.Count : operand2.Count];

            for (int i = 0; i < operand2.Count; i++)
            {
                if (operand2[i] == 0) continue;

                uint carry = 0;

                for (int j = 0; j < operand1.Count; j++)
                {
                    if (j + i >= uacResult.Length) break;

                    // This cannot overflow, since the largest value is (2^32−1) + (2^32−1)^2 +
                    // (2^32−1) = 2^64−1.
                    ulong result = uacResult[j + i] + (ulong)operand2[i] * operand1[j] + carry;

                    uacResult[j + i] = (uint)result;
                    carry = (uint)(result >> 32);
                }

                // No earlier row has written that word yet, so assigning the carry is enough.
                if (i + operand1.Count < uacResult.Length) uacResult[i + operand1.Count] = carry;
            }

            return uacResult;
        }
    }
}
