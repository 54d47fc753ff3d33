/*
 * A parameter type for messages that carries no data; its constructor is private, so outside this
 * class the shared instance from Empty is the only way to get a Message.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.Specific
{
    public class Message
        : IParameter
    {
        #region Constructors

        private Message()
        {
        }

        #endregion Constructors

        #region Static Fields

        private static readonly Message s_messageEmpty = new Message();

        #endregion Static Fields

        #region Properties

        public static Message Empty
        {
            get
            {
                return s_messageEmpty;
            }
        }

        #endregion Properties
    }
}
