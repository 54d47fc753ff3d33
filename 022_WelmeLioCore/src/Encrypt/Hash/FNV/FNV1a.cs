/*
 * Computes FNV-1a hashes over a byte array or a stream, choosing 32-bit or 64-bit parameters once
 * in the constructor. Both ComputeHash overloads start from the offset basis, fold in every byte
 * through Step and turn the final value into bytes with ToBytes. The 32-bit variant runs in the
 * same ulong but is cut to its low 32 bits after each step and on output.
 */
using System;
using System.IO;
using WelmeLio.Core.Encrypt.Hash.Interface;

namespace WelmeLio.Core.Encrypt.Hash.FNV
{
    /// <summary>
    /// FNV-1a hash of 32 or 64 bits (offset basis and prime of the published FNV parameters); the
    /// result bytes are little-endian.
    /// </summary>
    public class FNV1a : IHashFunction
    {
        private readonly int _hashSize;
        private readonly ulong _prime;
        private readonly ulong _offsetBasis;

        public FNV1a() : this(32)
        { }

        public FNV1a(int hashSize)
        {
            // Any size other than 32 or 64 throws, so Step and ToBytes only ever see these two.
            switch (hashSize)
            {
                case 32:
                    _prime = 16777619UL;
                    _offsetBasis = 2166136261UL;
                    break;
                case 64:
                    _prime = 1099511628211UL;
                    _offsetBasis = 14695981039346656037UL;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(hashSize), "Only 32 and 64 bit FNV-1a hashes are supported.");
            }
            _hashSize = hashSize;
        }

        public int HashSize => _hashSize;

        public byte[] ComputeHash(byte[] data)
        {
            ulong hash = _offsetBasis;
            foreach (byte value in data)
                hash = Step(hash, value);
            return ToBytes(hash);
        }

        public byte[] ComputeHash(Stream data)
        {
            ulong hash = _offsetBasis;
            int value;
            // ReadByte gives -1 at the end; reading starts at the stream's current position and
            // leaves it at the end.
            while ((value = data.ReadByte()) >= 0)
                hash = Step(hash, (byte)value);
            return ToBytes(hash);
        }

        private ulong Step(ulong hash, byte value)
        {
            // Xor before multiply is the 1a order; the product wraps within 64 bits, and for 32
            // bits the mask keeps the low half so each step starts from a 32-bit value.
            hash = (hash ^ value) * _prime;
            return _hashSize == 32 ? hash & 0xFFFFFFFFUL : hash;
        }

        private byte[] ToBytes(ulong hash)
        {
            byte[] result = BitConverter.GetBytes(hash);
            if (_hashSize == 32)
                Array.Resize(ref result, 4);
            return result;
        }
    }
}
