/*
 * Reverses the byte order of 16-, 32- and 64-bit unsigned integers with masks and shifts,
 * converting between big-endian and little-endian forms.
 */
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Encrypt.Hash.Core.Utility.IntegerManipulation
{
    internal static class ReverseByteOrderExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ushort ReverseByteOrder(this ushort operand)
        {
            // The left shift moves the high byte above bit 15 in the promoted int, and the cast
            // drops it; 0x1234 becomes 0x3412.
            return
                (ushort)((operand >> 8) |
                         (operand << 8));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static uint ReverseByteOrder(this uint operand)
        {
            // Each byte is masked and moved to its mirror position; 0x11223344 becomes 0x44332211.
            return
                (operand >> 24) |
                ((operand & 0x00FF0000) >> 8) |
                ((operand & 0x0000ff00) << 8) |
                (operand << 24);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ulong ReverseByteOrder(this ulong operand)
        {
            return
                (operand >> 56) |
                ((operand & 0x00FF000000000000) >> 40) |
                ((operand & 0x0000FF0000000000) >> 24) |
                ((operand & 0x000000FF00000000) >> 8) |
                ((operand & 0x00000000FF000000) << 8) |
                ((operand & 0x0000000000FF0000) << 24) |
                ((operand & 0x000000000000FF00) << 40) |
                (operand << 56);
        }
    }
}
