/*
 * Rotates unsigned 8-, 16-, 32- and 64-bit values left, moving the bits shifted out at the top
 * back in at the bottom.
 */
using System.Runtime.CompilerServices;


namespace WelmeLio.Core.Encrypt.Hash.Core.Utility.IntegerManipulation
{
    internal static class RotateLeftExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte RotateLeft(this byte operand, int shiftCount)
        {
            // Masking keeps the count within the width, so a count of 9 rotates a byte by 1 and a
            // count of -1 rotates it by 7; 0x81 rotated by 1 gives 0x03.
            shiftCount &= 7;

            return (byte)
                ((operand << shiftCount) | (operand >> (8 - shiftCount)));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ushort RotateLeft(this ushort operand, int shiftCount)
        {
            shiftCount &= 15;

            return (ushort)
                ((operand << shiftCount) | (operand >> (16 - shiftCount)));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static uint RotateLeft(this uint operand, int shiftCount)
        {
            // With a count of 0 the right shift is by 32, which C# reduces to 0, and the OR still
            // returns the operand unchanged.
            shiftCount &= 31;

            return
                (operand << shiftCount) | (operand >> (32 - shiftCount));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ulong RotateLeft(this ulong operand, int shiftCount)
        {
            shiftCount &= 63;

            return
                (operand << shiftCount) | (operand >> (64 - shiftCount));
        }
    }
}
