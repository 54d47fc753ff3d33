using System;
using System.Collections.Generic;
using WelmeLio.Core.Logging.Components;

namespace WelmeLio.Core.Logging
{
    /// <summary>
    /// An in-memory cache of log messages, restricted
    /// by a master filter of message types.
    /// </summary>
    public class LogCache : IEnumerable<LogMessage>
    {
        #region Private Data

        /// <summary>
        /// One lock guards every read and change of _lstMessages made through _CacheAdd, CountType
        /// and GetMessages.
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        /// Our master filter.
        /// </summary>
        private readonly MessageType _mtMaster = MessageType.All;

        /// <summary>
        /// Our message cache.
        /// </summary>
        private readonly List<LogMessage> _lstMessages =
            new List<LogMessage>();

        #endregion

        #region Construction

        /// <summary>
        /// Internally available constructor.
        /// </summary>
        /// <param name="mtMaster">
        /// The master filter constraint.
        /// </param>
        internal LogCache(MessageType mtMaster)
        {
            // The master filter is fixed for the life of the cache.
            _mtMaster = mtMaster;
        }

        #endregion

        #region IEnumerable<LogMessage> Members

        /// <summary>
        /// Return our messages concealed in a generic
        /// enumerator.
        /// </summary>
        /// <returns>
        /// Returns an enumerator of all our messages.
        /// </returns>
        public IEnumerator<LogMessage> GetEnumerator()
        {
            // This enumerates a copy of the list taken under _objLock.
            lock (_objLock)
            {
                return new List<LogMessage>(_lstMessages).GetEnumerator();
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Return our messages concealed in an enumerator.
        /// </summary>
        /// <returns>
        /// Returns an enumerator of all our messages.
        /// </returns>
        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Return the master filter for this cache.
        /// </summary>
        public MessageType MasterFilter
        {
            get { return _mtMaster; }
        }

        #endregion

        #region Public Operations

        /// <summary>
        /// Checks to see if this type of message is at
        /// all relevant to us.
        /// </summary>
        /// <param name="mtType">
        /// The type of message you want to check.
        /// </param>
        /// <returns>
        /// True if the message may be written, false if not.
        /// </returns>
        public bool CanWrite(MessageType mtType) {
            // A type is writable when it shares at least one bit with the master filter.
            return _FilterType(mtType) != MessageType.None;
        }

        /// <summary>
        /// Writes a message to the memory cache.
        /// </summary>
        /// <param name="lmOut">
        /// The message to cache.
        /// </param>
        public void Write(LogMessage lmOut)
        {
            // The message's own type is narrowed to the bits the master allows before it is
            // stored.
            MessageType mtTmp = _FilterType(lmOut.Type);

            // A zero result means no bit of the type passes the filter, so the message is dropped
            // and left unchanged.
            if (mtTmp != 0)
            {
                // The supplied message object is changed in place and the same reference is
                // stored, so the caller shares it with the cache.
                lmOut.SetType(mtTmp);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Writes a message to the memory cache.
        /// </summary>
        /// <param name="lmOut">
        /// The message to cache.
        /// </param>
        /// <param name="mtType">
        /// The new type for the log-message.
        /// </param>
        public void Write(LogMessage lmOut, MessageType mtType)
        {
            // The supplied type replaces the message's current type, still narrowed by the master
            // filter.
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                lmOut.SetType(mtTmp);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with default source, category, and type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        public void Write(string strMessage)
        {
            // With no type given, the master filter itself is the type, so the stored type carries
            // every bit the master allows. With a master of None nothing is stored.
            MessageType mtTmp = _FilterType(_mtMaster);

            if (mtTmp != 0)
            {
                // The message object is created only after the filter passes, so filtered-out
                // calls allocate nothing.
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source, and default
        /// category and type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        public void Write(string strMessage, string strSource)
        {
            // The default type is again the whole master filter.
            MessageType mtTmp = _FilterType(_mtMaster);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source and category, and
        /// the default type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        public void Write(string strMessage, string strSource, string strCategory)
        {
            MessageType mtTmp = _FilterType(_mtMaster);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source, default category, and an
        /// explicitly supplied message-type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name.
        /// </param>
        /// <param name="mtType">A type to override the default.
        /// </param>
        public void Write(string strMessage, string strSource, MessageType mtType)
        {
            // An explicit type passes only its bits that the master also allows. For example,
            // Warning combined with Error under an Error-only master is stored as Error.
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source and category, and an
        /// explicitly supplied message-type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name.
        /// </param>
        /// <param name="strCategory">
        /// The message category, e.g. "Initialisation".
        /// </param>
        /// <param name="mtType">A type to override the default.
        /// </param>
        public void Write(string strMessage, string strSource, string strCategory, MessageType mtType)
        {
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source and category, and an
        /// explicitly supplied message-type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="mtType">
        /// The type of message to write.
        /// </param>
        public void Write(string strMessage, MessageType mtType)
        {
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source, category, and message-type,
        /// plus a reference to an object representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void Write(string strMessage, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(_mtMaster);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source, default category and
        /// message-type, plus a reference to an object representing the
        /// message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name, app-name.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void Write(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(_mtMaster);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source and category, the default
        /// message-type, plus a reference to an object representing the
        /// message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">The message category, e.g
        /// "Initialisation".</param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void Write(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(_mtMaster);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source, default category, an
        /// explicitly supplied message-type, plus a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name, app-name.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        /// <param name="mtType">A message type to override the default.</param>
        public void Write(string strMessage, string strSource, AdditionalInfo aiExtraInfo, MessageType mtType)
        {
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied source and category, an explicitly
        /// supplied message-type, plus a reference to an object representing
        /// the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">The message category, e.g
        /// "Initialisation".</param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        /// <param name="mtType">A message type to override the default.</param>
        public void Write(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType mtType)
        {
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source and category, an explicitly
        /// supplied message-type, plus a reference to an object representing
        /// the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        /// <param name="mtType">A message type to override the default.</param>
        public void Write(string strMessage, AdditionalInfo aiExtraInfo, MessageType mtType)
        {
            MessageType mtTmp = _FilterType(mtType);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        #endregion

        #region Information Messages

        /// <summary>
        /// Logs a message with default source, category, and the
        /// "Information" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        public void WriteInformation(string strMessage)
        {
            // Information messages are dropped whenever the master filter lacks the Information
            // bit.
            MessageType mtTmp = _FilterType(MessageType.Information);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source, default category, and the
        /// "Information" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        public void WriteInformation(string strMessage, string strSource)
        {
            MessageType mtTmp = _FilterType(MessageType.Information);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source and category,
        /// and the "Information" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        public void WriteInformation(string strMessage, string strSource, string strCategory)
        {
            MessageType mtTmp = _FilterType(MessageType.Information);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a default category,
        /// an "Information" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteInformation(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Information);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied category,
        /// an "Information" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteInformation(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Information);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source categories,
        /// an "Information" type, and an explicit LogMessage.
        /// </summary>
        /// <param name="lmOut">
        /// A reference to an a log-message to write.
        /// </param>
        public void WriteInformation(LogMessage lmOut)
        {
            // Whatever type the message had is replaced by Information, or by nothing if
            // Information is filtered out, and in that case the message is not stored.
            MessageType mtTmp = _FilterType(MessageType.Information);

            if (mtTmp != 0)
            {
                lmOut.SetType(mtTmp);
                _CacheAdd(lmOut);
            }
        }

        #endregion

        #region Activity Messages

        /// <summary>
        /// Logs a message with default source, category, and the
        /// "Activity" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        public void WriteActivity(string strMessage)
        {
            // Activity messages are dropped whenever the master filter lacks the Activity bit.
            MessageType mtTmp = _FilterType(MessageType.Activity);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source, default category, and the
        /// "Activity" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        public void WriteActivity(string strMessage, string strSource)
        {
            MessageType mtTmp = _FilterType(MessageType.Activity);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source and category,
        /// and the "Activity" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        public void WriteActivity(string strMessage, string strSource, string strCategory)
        {
            MessageType mtTmp = _FilterType(MessageType.Activity);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a default category,
        /// an "Activity" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteActivity(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Activity);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied category,
        /// an "Activity" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteActivity(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Activity);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source categories,
        /// an "Activity" type, and an explicit LogMessage.
        /// </summary>
        /// <param name="lmOut">
        /// A reference to an a log-message to write.
        /// </param>
        public void WriteActivity(LogMessage lmOut)
        {
            // Any earlier type on the message is replaced by Activity when it passes.
            MessageType mtTmp = _FilterType(MessageType.Activity);

            if (mtTmp != 0)
            {
                lmOut.SetType(mtTmp);
                _CacheAdd(lmOut);
            }
        }

        #endregion

        #region Warning Messages

        /// <summary>
        /// Logs a message with default source, category, and the
        /// "Warning" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        public void WriteWarning(string strMessage)
        {
            // Warning messages are dropped whenever the master filter lacks the Warning bit.
            MessageType mtTmp = _FilterType(MessageType.Warning);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source, default category, and the
        /// "Warning" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        public void WriteWarning(string strMessage, string strSource)
        {
            MessageType mtTmp = _FilterType(MessageType.Warning);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source and category,
        /// and the "Warning" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        public void WriteWarning(string strMessage, string strSource, string strCategory)
        {
            MessageType mtTmp = _FilterType(MessageType.Warning);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a default category,
        /// a "Warning" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteWarning(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Warning);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied category,
        /// a "Warning" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteWarning(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Warning);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source categories,
        /// a "Warning" type, and an explicit LogMessage.
        /// </summary>
        /// <param name="lmOut">
        /// A reference to an a log-message to write.
        /// </param>
        public void WriteWarning(LogMessage lmOut)
        {
            // Any earlier type on the message is replaced by Warning when it passes.
            MessageType mtTmp = _FilterType(MessageType.Warning);

            if (mtTmp != 0)
            {
                lmOut.SetType(mtTmp);
                _CacheAdd(lmOut);
            }
        }

        #endregion

        #region Error Messages

        /// <summary>
        /// Logs a message with default source, category, and the
        /// "Error" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        public void WriteError(string strMessage)
        {
            // Error messages are dropped whenever the master filter lacks the Error bit.
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source, default category, and the
        /// "Error" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        public void WriteError(string strMessage, string strSource)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with supplied source and category,
        /// and the "Error" type.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        public void WriteError(string strMessage, string strSource, string strCategory)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a default category,
        /// a "Error" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteError(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with a supplied category,
        /// a "Error" type, and a reference to an object
        /// representing the message's context.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The source of the message, e.g. class-name, app-name.
        /// </param>
        /// <param name="strCategory">
        /// The category of the message, e.g. "Initialisation".
        /// </param>
        /// <param name="aiExtraInfo">
        /// A reference to an object representing the message's context.
        /// </param>
        public void WriteError(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut =
                    new LogMessage(strSource, strCategory, aiExtraInfo, mtTmp);
                lmOut.Write(strMessage);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source categories,
        /// a "Error" type, and an explicit LogMessage.
        /// </summary>
        /// <param name="lmOut">
        /// A reference to an a log-message to write.
        /// </param>
        public void WriteError(LogMessage lmOut)
        {
            // Any earlier type on the message is replaced by Error when it passes.
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                lmOut.SetType(mtTmp);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the default source categories,
        /// a "Error" type, and an exception.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="expError">
        /// The exception to log as the one and only context.
        /// </param>
        public void WriteError(string strMessage, Exception expError)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                // The text comes first, then a separator line, then the exception, so the
                // exception always follows the caller's text.
                LogMessage lmOut = new LogMessage(mtTmp);
                lmOut.Write(strMessage);
                lmOut.WriteSeparatorLine();
                lmOut.WriteException(expError);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the supplied source, default category and
        /// the "Error" type.  Also logs an exception.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name.
        /// </param>
        /// <param name="expError">
        /// The exception to log as the one and only context.
        /// </param>
        public void WriteError(string strMessage, string strSource, Exception expError)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, mtTmp);
                lmOut.Write(strMessage);
                lmOut.WriteSeparatorLine();
                lmOut.WriteException(expError);
                _CacheAdd(lmOut);
            }
        }

        /// <summary>
        /// Logs a message with the supplied source and category, and
        /// the "Error" type.  Also logs an exception.
        /// </summary>
        /// <param name="strMessage">
        /// The message to log.
        /// </param>
        /// <param name="strSource">
        /// The message source, e.g. class-name.
        /// </param>
        /// <param name="strCategory">
        /// The message category.
        /// </param>
        /// <param name="expError">
        /// The exception to log as the one and only context.
        /// </param>
        public void WriteError(string strMessage, string strSource, string strCategory, Exception expError)
        {
            MessageType mtTmp = _FilterType(MessageType.Error);

            if (mtTmp != 0)
            {
                LogMessage lmOut = new LogMessage(strSource, strCategory, mtTmp);
                lmOut.Write(strMessage);
                lmOut.WriteSeparatorLine();
                lmOut.WriteException(expError);
                _CacheAdd(lmOut);
            }
        }

        #endregion

        #region Limited Debugging Support

        /// <summary>
        /// Return a count of messages fitting a type-filter.
        /// </summary>
        /// <param name="mtCount">The type-filter criteria.</param>
        /// <returns>Returns the count of messages matching the filter.</returns>
        public int CountType(MessageType mtCount)
        {
            // A message counts when its type shares any bit with mtCount, so a mask with several
            // bits counts messages of any of those types.
            int iResults = 0;

            // The lock keeps writers from changing the list while it is walked.
            lock (_objLock)
            {
                foreach (LogMessage lmTest in _lstMessages)
                {
                    if ((lmTest.Type & mtCount) != 0)
                    {
                        ++iResults;
                    }
                }
            }

            return iResults;
        }

        /// <summary>
        /// Returns an enumerator of the log-messages.
        /// </summary>
        /// <param name="bClearMessages">
        /// Whether to purge the messages after returning.
        /// </param>
        /// <returns>Returns an IEnumerable of the messages.</returns>
        internal IEnumerable<LogMessage> GetMessages(bool bClearMessages)
        {
            // This is an iterator, so the lock is taken only when enumeration starts and is held
            // across every yield until the enumeration finishes or is disposed. Writers on other
            // threads block meanwhile.
            lock (_objLock)
            {
                foreach (LogMessage lmTest in _lstMessages)
                {
                    // The list cannot be cleared during this loop, because clearing it inside the
                    // foreach would throw.
                    yield return lmTest;
                }

                // Clearing happens only after the caller has enumerated to the end. Stopping early
                // or disposing first keeps every message.
                if (bClearMessages)
                {
                    _lstMessages.Clear();
                }
            }
        }

        #endregion

        #region Private Utility Methods

        /// <summary>
        /// Puts a message in the cache.
        /// </summary>
        /// <param name="logMessage">
        /// The message to write.
        /// </param>
        private void _CacheAdd(LogMessage logMessage)
        {
            // The list is not thread-safe, so every add goes through the lock.
            lock (_objLock)
            {
                _lstMessages.Add(logMessage);
            }
        }

        /// <summary>
        /// Filters a message-type using our master filter.
        /// </summary>
        /// <param name="mtSource">
        /// The source type to filter.
        /// </param>
        /// <returns>
        /// Returns a filtered message-type.
        /// </returns>
        private MessageType _FilterType(MessageType mtSource)
        {
            // A bitwise AND with the master: a zero result means the type is filtered out
            // entirely.
            return mtSource & _mtMaster;
        }

        #endregion
    }
}
