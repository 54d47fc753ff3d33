using System;

namespace WelmeLio.Core.Text.SerialObject.Accessor;

/// <summary>
/// Characteristics of a value handled by an accessor
/// </summary>
[Flags]
public enum ValueFlags
{
    Primitive = 0x01,
    Class = 0x02,
    Struct = 0x04,
    Interface = 0x08,
    ValueType = 0x10,
    Generic = 0x20,
    Nullable = 0x40,
    Anonymous = 0x80,
    Assign = 0x100,
    Copy = 0x200,
    Iterate = 0x400,
    EnumFlags = 0x800,
}
