using System;
using DataCompare.Engine.Actions.Shared.Constant;
using WelmeLio.Core.Common;

namespace DataCompare.WPFGUI.WindowView.Main.Notification.Model
{
    /// <summary>
    /// One message shown to the user, with where it came from and when.
    /// </summary>
    public class NotificationMessage : NotificationObject
    {
        private readonly Type _typeSource;
        private readonly string _uniqueTag;

        public NotificationMessage(Type typeSource, string message, MessageLevel messageLevel)
        {
            _typeSource = typeSource;
            Message = message;
            MessageLevel = messageLevel;
            Created = DateTime.Now;
        }

        public NotificationMessage(string uniqueTag, string message)
        {
            _uniqueTag = uniqueTag;
            Message = message;
            MessageLevel = MessageLevel.Information;
            Created = DateTime.Now;
        }

        /// <summary>
        /// The short name of the source type, or the tag for a tagged message.
        /// </summary>
        public string TypeSourceName => _typeSource?.Name ?? _uniqueTag ?? string.Empty;

        public string Message { get; }

        public MessageLevel MessageLevel { get; }

        public DateTime Created { get; }
    }
}
