/*
 * Flag hints for JSON value text, where String, Text, Number, Decimal and the two sign flags each
 * take their own bit.
 */
using System;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Input;
[Flags]
public enum TypeHint
{
    None = 0,
    String = 1,
    Text = 2,

    Number = 4,
    Decimal = 8,

    /// <summary>
    /// Integer has the value 4, the same as Number, so the two cannot be told apart.
    /// </summary>
    Integer = 4,
    /// <summary>
    /// Fraction is 8 | 4 = 12, so a Fraction hint also tests true for Number and Integer.
    /// </summary>
    Fraction = Decimal | Number,

    SignBefore = 16,
    SignAfter = 32
}
