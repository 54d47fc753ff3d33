using System;

namespace WelmeLio.Core.Architecture.Logging.Components
{
    /// <summary>
    /// These represent the different categories of messages 
    /// that can be sent to a log output.
    /// </summary>
    [Flags]
    public enum MessageType : uint
    {
        Critical = 0x00000001,

        Error = 0x00000002,

        Warning = 0x00000004,

        Information = 0x00000008,

        Activity = 0x00000010,

        Verbose = 0x00000020,

        DebugTrace = 0x00000040,

        /// <summary>
        /// None is zero, so testing a value against None with a bitwise AND always gives false.
        /// </summary>
        None = 0x00000000,
        All = Critical | Error | Warning | Information | Activity | Verbose | DebugTrace,

        /// <summary>
        /// Diverse is Critical, Error and Warning.
        /// </summary>
        Diverse = Critical | Error | Warning,
        /// <summary>
        /// Action combines Information and Activity, value 0x18.
        /// </summary>
        Action = Information | Activity,
        Debug = Verbose | DebugTrace
    }
}
