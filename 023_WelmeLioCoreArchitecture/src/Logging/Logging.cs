using System;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Formater;

namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// Logging is a static class the manages the logging system.
    /// </summary>
    public static class Logging
    {
        #region Public Properties

        /// <summary>
        /// MasterFilter defines what message are processed and go to the underlaying <see cref="LogSink"/> objects. Remember that each sink has its own filter setting. The net result is the are of intrested is the overlap of the two filters.
        /// </summary>
        public static MessageType MasterFilter
        {
            // The getter takes the lock so a reader never sees a half-finished update made under
            // the same lock by the setter.
            get
            {
                lock (s_objLock)
                {
                    return s_mtMaster;
                }
            }
            // A new value only affects messages filtered after the assignment. Messages already
            // queued in a LogCache keep the type they were created with.
            set
            {
                lock (s_objLock)
                {
                    s_mtMaster = value;
                }
            }
        }

        /// <summary>
        /// Sinks returns the current destinations for log messages.
        /// When get is called does a lazy creation of a <see cref="LogSinkCollection"/> if one has not been assigned previously.
        /// </summary>
        public static LogSinkCollection Sinks
        {
            // Reading this property is what creates the sink collection. Until it has been read
            // once, _FilterType returns MessageType.None for every input, so nothing can be
            // written.
            get
            {
                lock (s_objLock)
                {
                    // Creation happens under the lock so two threads reading at the same time
                    // cannot each build a separate collection and lose sinks added to the first.
                    if (s_lscSinks == null) { s_lscSinks = new LogSinkCollection(); }
                    return s_lscSinks;
                }
            }
        }
        #endregion

        #region Public Cache Methods

        /// <summary>
        /// CreateCache returns a <see cref="LogCache"/> reference that can be queued up for later output.
        /// </summary>
        /// <returns><see cref="LogCache"/></returns>
        public static LogCache CreateCache()
        {
            return new LogCache(_FilterType(s_mtMaster));
        }

        /// <summary>
        /// CreateCache returns a <see cref="LogCache"/> reference that can be output latter.
        /// </summary>
        /// <param name="mtOverride">Specify what type of messages this cache will hold.</param>
        /// <returns><see cref="LogCache"/></returns>
        public static LogCache CreateCache(MessageType mtOverride)
        {
            return new LogCache(mtOverride);
        }

        /// <summary>
        /// WriteCache uses the standard output processing on the <see cref="LogCache"/>.
        /// </summary>
        /// <param name="logCache"><see cref="LogCache"/> to be output.</param>
        /// <param name="bClearMessages">if true flushes the cache after writing.</param>
        public static void WriteCache(LogCache logCache, bool bClearMessages)
        {
            // A null cache is ignored silently rather than raising an error.
            if (logCache == null) { return; }

            Sinks.Write(logCache, bClearMessages);
        }

        #endregion

        #region Public General Methods

        /// <summary>
        /// CanWrite reports back if the message type would be visable given the current filter settings.
        /// </summary>
        /// <param name="mtType"><see cref="MessageType"/> to test.</param>
        /// <returns>Tru if it can, fasle otherwise.</returns>
        public static bool CanWrite(MessageType mtType)
        {
            return _FilterType(mtType) != MessageType.None;
        }

        #endregion

        #region Public Write Methods

        /// <summary>
        /// Write the contents of the <see cref="LogMessage"/> to the output sinks for the given message type.
        /// </summary>
        /// <param name="lmOut"><see cref="LogMessage"/> to write.</param>
        public static void Write(LogMessage lmOut)
        {
            // lmOut is dereferenced here without a null check, so a null message throws.
            MessageType mtType = _FilterType(lmOut.Type);

            if (mtType != MessageType.None)
            {
                lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtType, lmOut.Message);
                Sinks.Write(lmOut);
            }
        }

        /// <summary>
        /// Write the contents of the <see cref="LogMessage"/> to the output sinks for the given message type.
        /// </summary>
        /// <param name="lmOut"><see cref="LogMessage"/> to write.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(LogMessage lmOut, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtOut, lmOut.Message);
                Sinks.Write(lmOut);
            }
        }

        /// <summary>
        /// Write a message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        public static void Write(string strMessage)
        {
            // Filtering happens before the LogMessage is built, so a message that would be dropped
            // costs no allocation or formatting.
            MessageType mtType = _FilterType(s_mtMaster);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        public static void Write(string strMessage, string strSource)
        {
            MessageType mtType = _FilterType(s_mtMaster);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        public static void Write(string strMessage, string strSource, string strCategory)
        {
            // Source, category and extra info only decide where the message is placed. Whether it
            // is written depends only on the type passed to _FilterType.
            MessageType mtType = _FilterType(s_mtMaster);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(string strMessage, string strSource, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtOut);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(string strMessage, string strSource, string strCategory, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtOut);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(string strMessage, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtOut);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to the default <see cref="LogMessage"/> area. Not really recommended to be used. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void Write(string strMessage, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(s_mtMaster);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void Write(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(s_mtMaster);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void Write(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(s_mtMaster);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(string strMessage, string strSource, AdditionalInfo aiExtraInfo, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtOut);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtOut);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write a message to the default <see cref="LogMessage"/> area. Not really recommended to be used. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        /// <param name="mtType"><see cref="MessageType"/> of message.</param>
        public static void Write(string strMessage, AdditionalInfo aiExtraInfo, MessageType mtType)
        {
            MessageType mtOut = _FilterType(mtType);

            if (mtOut != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(aiExtraInfo, mtOut);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }
        #endregion

        #region Public Info Methods

        /// <summary>
        /// Write an informative message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        public static void WriteInformation(string strMessage)
        {
            MessageType mtType = _FilterType(MessageType.Information);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an informative message specified message area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        public static void WriteInformation(string strMessage, string strSource)
        {
            MessageType mtType = _FilterType(MessageType.Information);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an informative message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        public static void WriteInformation(string strMessage, string strSource, string strCategory)
        {
            MessageType mtType = _FilterType(MessageType.Information);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an informative message a specific message area. This let us sort messages by senario or source. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteInformation(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Information);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an informative message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteInformation(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Information);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an informative message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="lmOut"><see cref="LogMessage"/> to process.</param>
        public static void WriteInformation(LogMessage lmOut)
        {
            MessageType mtType = _FilterType(MessageType.Information);

            if (mtType != MessageType.None)
            {
                lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtType, lmOut.Message);
                Sinks.Write(lmOut);
            }
        }
        #endregion

        #region Public Activity Methods

        /// <summary>
        /// Write an Activity message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        public static void WriteActivity(string strMessage)
        {
            MessageType mtType = _FilterType(MessageType.Activity);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Activity message specified message area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        public static void WriteActivity(string strMessage, string strSource)
        {
            MessageType mtType = _FilterType(MessageType.Activity);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Activity message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        public static void WriteActivity(string strMessage, string strSource, string strCategory)
        {
            MessageType mtType = _FilterType(MessageType.Activity);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Activity message a specific message area. This let us sort messages by senario or source. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteActivity(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Activity);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Activity message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteActivity(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Activity);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Activity message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="lmOut"><see cref="LogMessage"/> to process.</param>
        public static void WriteActivity(LogMessage lmOut)
        {
            MessageType mtType = _FilterType(MessageType.Activity);

            if (mtType != MessageType.None)
            {
                lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtType, lmOut.Message);
                Sinks.Write(lmOut);
            }
        }
        #endregion

        #region Public Warning Methods

        /// <summary>
        /// Write an Warning message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        public static void WriteWarning(string strMessage)
        {
            MessageType mtType = _FilterType(MessageType.Warning);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Warning message specified message area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        public static void WriteWarning(string strMessage, string strSource)
        {
            MessageType mtType = _FilterType(MessageType.Warning);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Warning message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        public static void WriteWarning(string strMessage, string strSource, string strCategory)
        {
            MessageType mtType = _FilterType(MessageType.Warning);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Warning message a specific message area. This let us sort messages by senario or source. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteWarning(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Warning);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Warning message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteWarning(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Warning);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Warning message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="lmOut"><see cref="LogMessage"/> to process.</param>
        public static void WriteWarning(LogMessage lmOut)
        {
            MessageType mtType = _FilterType(MessageType.Warning);

            if (mtType != MessageType.None)
            {
                lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtType, lmOut.Message);
                Sinks.Write(lmOut);
            }
        }

        #endregion

        #region Public Error Methods
        /// <summary>
        /// Write an Error message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        public static void WriteError(string strMessage)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message specified message area. Not really recommended to be used.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        public static void WriteError(string strMessage, string strSource)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        public static void WriteError(string strMessage, string strSource, string strCategory)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message a specific message area. This let us sort messages by senario or source. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteError(string strMessage, string strSource, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message a specific message area. This let us sort messages by senario or source. Further area with categoties can be used to sort out sub-events under the <paramref name="strSource"/> area. Includes additional information on the message.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="aiExtraInfo"><see cref="AdditionalInfo"/> Extra data to be output.</param>
        public static void WriteError(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtType);

                lmOut.Write(strMessage);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message to the default <see cref="LogMessage"/> area. Not really recommended to be used.
        /// </summary>
        /// <param name="lmOut"><see cref="LogMessage"/> to process.</param>
        public static void WriteError(LogMessage lmOut)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtType, lmOut.Message);
                Sinks.Write(lmOut);
            }
        }

        /// <summary>
        /// Write an Error message to the default <see cref="LogMessage"/> area. This is a specialized version of the <see cref="WriteError(string,string,System.Exception)"/> method.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="expError">Exception data to output.</param>
        public static void WriteError(string strMessage, Exception expError)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(mtType);

                lmOut.Write(strMessage);
                lmOut.WriteSeparatorLine();
                lmOut.WriteException(expError);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message specified message area. This is a specialized version of the <see cref="WriteError(string,string,System.Exception)"/> method.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="expError">Exception data to output.</param>
        public static void WriteError(string strMessage, string strSource, Exception expError)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtType);

                lmOut.Write(strMessage);
                lmOut.WriteSeparatorLine();
                lmOut.WriteException(expError);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }

        /// <summary>
        /// Write an Error message a specific message area. This is a specialized version of the <see cref="WriteError(string,string,System.Exception)"/> method.
        /// </summary>
        /// <param name="strMessage">Main Body of the message.</param>
        /// <param name="strSource">Area in which the data will be logged.</param>
        /// <param name="strCategory">Sub-area under the source area.</param>
        /// <param name="expError">Exception data to output.</param>
        public static void WriteError(string strMessage, string strSource, string strCategory, Exception expError)
        {
            MessageType mtType = _FilterType(MessageType.Error);

            if (mtType != MessageType.None)
            {
                LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtType);

                lmOut.Write(strMessage);
                lmOut.WriteSeparatorLine();
                lmOut.WriteException(expError);
                Sinks.Write(lmOut.ToLogMessage());
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Helper that removes the gloval filter bits.
        /// </summary>
        /// <param name="mtSource"><see cref="MessageType"/> to be processed.</param>
        /// <returns>Returns a filter <see cref="MessageType"/>.</returns>
        private static MessageType _FilterType(MessageType mtSource)
        {
            // A collection that has never been created counts as having no outputs, so everything
            // is filtered out until Sinks is first read.
            if (s_lscSinks == null) { return MessageType.None; }

            // s_mtMaster is read here without taking s_objLock.
            return mtSource & s_mtMaster & s_lscSinks.MasterFilter;
        }
        #endregion

        #region Private Attributes

        private static readonly object s_objLock = new object();
        /// <summary>
        /// The default is All, so by default only the sink collection's filter limits output.
        /// </summary>
        private static MessageType s_mtMaster = MessageType.All;
        private static LogSinkCollection s_lscSinks;
        #endregion
    }
}
