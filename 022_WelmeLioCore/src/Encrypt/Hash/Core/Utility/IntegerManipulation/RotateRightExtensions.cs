/*
 * Rotates unsigned 8-, 16-, 32- and 64-bit values right, moving the bits shifted out at the bottom
 * back in at the top.
 */
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Encrypt.Hash.Core.Utility.IntegerManipulation
{
    internal static class RotateRightExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte RotateRight(this byte operand, int shiftCount)
        {
            shiftCount &= 7;

            // The left shift runs in int and the byte cast keeps only the low 8 bits; 0x01 rotated
            // by 1 gives 0x80, and a count of 8 masks to 0.
            return (byte)
                ((operand >> shiftCount) | (operand << (8 - shiftCount)));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ushort RotateRight(this ushort operand, int shiftCount)
        {
            shiftCount &= 15;

            return (ushort)
                ((operand >> shiftCount) | (operand << (16 - shiftCount)));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static uint RotateRight(this uint operand, int shiftCount)
        {
            shiftCount &= 31;

            return
                (operand >> shiftCount) | (operand << (32 - shiftCount));
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ulong RotateRight(this ulong operand, int shiftCount)
        {
            shiftCount &= 63;

            // A count of 0 makes the left shift 64, which C# reduces to 0 for ulong, so the OR
            // returns the operand unchanged.
            return
                (operand >> shiftCount) | (operand << (64 - shiftCount));
        }
    }
}
