/*
 * Flag enums that select logging message categories and the extra fields added to each entry;
 * combined members are unions of the single bits.
 */
using System;

namespace WelmeLio.Core.Logging.Components
{
    [Flags]
    public enum MessageType : uint
    {
        Critical    = 0x01,
        Error       = 0x02,
        Warning     = 0x04,
        Information = 0x08,
        Activity    = 0x010,
        Verbose     = 0x020,
        DebugTrace  = 0x040,

        None        = 0,
        /// <summary>
        /// Union of the seven single bits 0x01 through 0x40.
        /// </summary>
        All         = 0x7f,
        /// <summary>
        /// Diverse is 0x07, which is Critical, Error and Warning.
        /// </summary>
        Diverse     = 0x07,
        /// <summary>
        /// Information plus Activity (0x08 | 0x10).
        /// </summary>
        Action      = 0x18,
        /// <summary>
        /// Verbose plus DebugTrace (0x20 | 0x40).
        /// </summary>
        Debug       = 0x60,
    }

    [Flags]
    public enum AdditionalInfo : uint
    {
        TimeStamp   = 0x01,
        UserName    = 0x02,
        ComputerName= 0x04,
        ProcessID   = 0x08,
        ThreadID    = 0x10,
        ThreadName  = 0x20,
        CallStack   = 0x40,
        None        = 0,
        All         = 0x7f,
    }
}
