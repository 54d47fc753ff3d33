/*
 * Computes a 64-bit hash of the first length bytes of data. Each full 8-byte little-endian block
 * is scrambled and folded into a running value, then the 1 to 7 leftover bytes are folded in
 * together, and a final shift-and-multiply pass spreads the bits.
 */
using System;

namespace WelmeLio.Core.Encrypt.Hash
{
    public static class Hashing
    {
        /// <summary>
        /// The caller must make sure data holds at least length bytes, because indexing past the
        /// array end throws. With length 0 nothing is read, and the result is just the mixed seed.
        /// </summary>
        public static ulong Hash_Murmur2(byte[] data, ulong length, ulong seed)
        {
            const ulong m = 0xc6a4a7935bd1e995L;
            const ulong shift = 47;

            // Only the low 32 bits of seed take part, so seeds that differ only in their upper
            // half give the same hash.
            var hash = (seed & 0xffffffff) ^ (length * m);

            // This is the number of whole 8-byte blocks. For length 13 it is 1, covering bytes 0
            // to 7, and 13 % 8 = 5 bytes are left for the tail switch.
            ulong length8 = length / 8;

            for (uint i = 0; i < length8; i++)
            {
                var i8 = i * 8;
                var doubleWord =
                    (data[i8 + 0] & 255UL) +
                    ((data[i8 + 1] & 255UL) << 8) +
                    ((data[i8 + 2] & 255UL) << 16) +
                    ((data[i8 + 3] & 255UL) << 24) +
                    ((data[i8 + 4] & 255UL) << 32) +
                    ((data[i8 + 5] & 255UL) << 40) +
                    ((data[i8 + 6] & 255UL) << 48) +
                    ((data[i8 + 7] & 255UL) << 56);

                // Multiplying, xoring with the value's own bits shifted down by 47, and
                // multiplying again makes each input bit affect many output bits before the block
                // meets the running hash.
                doubleWord *= m;
                doubleWord ^= doubleWord >> (Int16)shift;
                doubleWord *= m;

                hash ^= doubleWord;
                hash *= m;
            }

            // length & 0xFFFFFFFFFFFFFFF8 clears the low three bits, giving the index where the
            // tail starts. For length 13 that is 8, so case 5 xors bytes 8 to 12 into the low five
            // bytes of hash before one multiply.
            switch (length % 8)
            {
                case 7:
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 6] & 255UL) << 48;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 5] & 255UL) << 40;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 4] & 255UL) << 32;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 3] & 255UL) << 24;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 2] & 255UL) << 16;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 1] & 255UL) << 8;
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
                case 6:
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 5] & 255UL) << 40;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 4] & 255UL) << 32;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 3] & 255UL) << 24;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 2] & 255UL) << 16;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 1] & 255UL) << 8;
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
                case 5:
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 4] & 255UL) << 32;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 3] & 255UL) << 24;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 2] & 255UL) << 16;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 1] & 255UL) << 8;
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
                case 4:
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 3] & 255UL) << 24;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 2] & 255UL) << 16;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 1] & 255UL) << 8;
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
                case 3:
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 2] & 255UL) << 16;
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 1] & 255UL) << 8;
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
                case 2:
                    hash ^= (data[(length & 0xFFFFFFFFFFFFFFF8) + 1] & 255UL) << 8;
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
                case 1:
                    hash ^= (data[length & 0xFFFFFFFFFFFFFFF8] & 255UL);
                    hash *= m;
                    break;
            }
            // This final mix runs even with no tail, so every input still gets spread across all
            // 64 bits.
            hash ^= hash >> (Int16)shift;
            hash *= m;
            hash ^= hash >> (Int16)shift;

            return hash;
        }
    }
}
