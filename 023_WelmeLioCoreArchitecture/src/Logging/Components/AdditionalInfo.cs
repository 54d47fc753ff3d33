/*
 * Bit flags choosing extra context to attach to log messages. Values combine with bitwise OR, so
 * All equals 0x7F and None sets no bits.
 */
using System;

namespace WelmeLio.Core.Architecture.Logging.Components
{
    [Flags]
    public enum AdditionalInfo : uint
    {
        TimeStamp = 0x00000001,
        UserName = 0x00000002,
        ComputerName = 0x00000004,
        ProcessID = 0x00000008,
        ThreadID = 0x00000010,
        ThreadName = 0x00000020,
        CallStack = 0x00000040,

        None = 0x00000000,
        All = TimeStamp | UserName | ComputerName | ProcessID | ThreadID | ThreadName | CallStack
    }
}
