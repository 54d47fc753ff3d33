/*
 * An immutable notification record: display text, a MessageLevel, a creation time, and a source
 * that is either a Type or a string tag. It also carries a visibility flag that ShouldPurge turns
 * off once the message is older than a level-dependent limit in milliseconds. TypeSourceName is
 * worked out on first read, either from the source type's DisplayNameAttribute or from its
 * cleaned-up type name, and then cached.
 */
using System.ComponentModel;
using DataStream.Engine.Constant;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Linq;

namespace DataStream.WPFGUI.WindowView.Main.Notification.Model
{
    public class NotificationMessage : NotificationObject
    {
        #region Instance Fields
        private readonly Type _typeSource;
        /// <summary>
        /// Not readonly because TypeSourceName fills it lazily; null means it has not been worked
        /// out yet.
        /// </summary>
        private string _typeSourceName;
        private readonly string _uniqueTag;
        private readonly string _messageDisplay;
        private readonly MessageLevel _messageLevel;
        private readonly DateTime _dtCreated;
        private bool _isVisible = true;
        #endregion
        #region Initialization

        /// <summary>
        /// Type-sourced constructors leave UniqueTag null, and tag-sourced ones leave TypeSource
        /// null. Overloads without a level use MessageLevel.Normal.
        /// </summary>
        internal NotificationMessage(Type typeSource, string message)
        {
            _typeSource = typeSource;
            _typeSourceName = null;
            _uniqueTag = null;
            _messageDisplay = message;
            _messageLevel = MessageLevel.Normal;
            // Local time from DateTime.Now, which AgeMillSeconds measures against.
            _dtCreated = DateTime.Now;
        }

        internal NotificationMessage(Type typeSource, string message, MessageLevel messageLevel)
        {
            _typeSource = typeSource;
            _typeSourceName = null;
            _uniqueTag = null;
            _messageDisplay = message;
            _messageLevel = messageLevel;
            _dtCreated = DateTime.Now;
        }

        internal NotificationMessage(string uniqueTag, string message)
        {
            _typeSource = null;
            _typeSourceName = null;
            _uniqueTag = uniqueTag;
            _messageDisplay = message;
            _messageLevel = MessageLevel.Normal;
            _dtCreated = DateTime.Now;
        }
        internal NotificationMessage(string uniqueTag, string message, MessageLevel messageLevel)
        {
            _typeSource = null;
            _typeSourceName = null;
            _uniqueTag = uniqueTag;
            _messageDisplay = message;
            _messageLevel = messageLevel;
            _dtCreated = DateTime.Now;
        }

        #endregion

        #region Public Properties

        public Type TypeSource => _typeSource;
        public string TypeSourceName
        {
            get
            {
                if (_typeSourceName == null)
                {
                    _typeSourceName = ResolveSourceName();
                }

                return _typeSourceName;
            }
        }

        public string UniqueTag => _uniqueTag;
        public string Message => _messageDisplay;
        public MessageLevel Level => _messageLevel;
        public DateTime Created => _dtCreated;

        public bool IsNormal => _messageLevel == MessageLevel.Normal;
        /// <summary>
        /// Rounded toward zero to int, so it fits only for ages below int.MaxValue milliseconds,
        /// about 24.8 days.
        /// </summary>
        public int AgeMillSeconds => (int)(DateTime.Now - _dtCreated).TotalMilliseconds;

        /// <summary>
        /// If the message should be displayed or not
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => _isVisible = value;
        }

        /// <summary>
        /// Make this message hidden when overdue. Is a one-shot: 
        /// once visibility is false it will always remain so.
        /// </summary>
        public bool ShouldPurge(int normalAge, int warningAge)
        {
            // Only a visible message is re-checked. ShouldPurge itself never sets visibility back
            // to true.
            if (_isVisible)
            {
                switch (_messageLevel)
                {
                    // Warning and Error use warningAge, and every other level uses normalAge. With
                    // normalAge 5000 and warningAge 15000, a Normal message aged 6000 ms is hidden
                    // and returns true, while a Warning of the same age stays visible and returns
                    // false.
                    case MessageLevel.Warning:
                    case MessageLevel.Error:
                        _isVisible = AgeMillSeconds < warningAge;
                        break;
                    default:
                        _isVisible = AgeMillSeconds < normalAge;
                        break;
                }
            }
            return !_isVisible;
        }
        #endregion
        #region Helper Methods
        private string ResolveSourceName()
        {
            // Tag-sourced messages resolve to an empty string, which is non-null and so is cached
            // after one lookup.
            if (_typeSource == null)
            {
                return string.Empty;
            }

            string s;
            // Inherited attributes are searched too, and only the first DisplayNameAttribute found
            // is used.
            if (_typeSource.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() is DisplayNameAttribute at)
            {
                s = at.DisplayName;
            }
            else
            {
                s = _typeSource.Name;
                // With no attribute, "CmdAction" is removed from the type name and the result is
                // passed through AddSpace; for a type named CmdActionExport the text before
                // AddSpace is "Export".
                s = s.Replace("CmdAction", string.Empty).AddSpace();
            }

            return s;
        }
        #endregion
    }
}
