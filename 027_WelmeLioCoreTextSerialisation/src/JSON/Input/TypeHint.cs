/*
 * Combinable hints about a JSON value; Integer equals Number, and Fraction is Number | Decimal,
 * 0xC.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.JSON.Input
{
    [Flags]
    public enum TypeHint
    {
        None    = 0,
        String  = 0x0001,
        Text    = 0x0002,
        Number  = 0x0004,
        Decimal = 0x0008,
        Integer = 0x0004,
        Fraction = 0x000C,
        Sign    = 0x0010,
        Compound = 0x0020,
    }
}
