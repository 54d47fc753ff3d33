/*
 * Offers one static entry point that builds log messages and hands them to a single shared sink
 * collection, and drops a message before building it whenever its type is cut to None. Each Write
 * overload passes a type through _FilterType, which ANDs it with the global master filter and with
 * the union of the sinks' filters, then stores the narrowed type on the message. Overloads without
 * a type use the master filter itself as the requested type, typed ones use the caller's type, and
 * the WriteInformation, WriteActivity, WriteWarning and WriteError families use a fixed type. The
 * sink collection is created lazily on first access to Sinks.
 */
using System;
using WelmeLio.Core.Logging.Components;

namespace WelmeLio.Core.Logging {
	public static class Logging {
		static private readonly object		s_objLock		= new object();

		static private LogSinkCollection	s_lscSinks		= null;
		/// <summary>
		/// Global filter ANDed into every requested type; it starts as All, so at first only the
		/// sinks' filters restrict output.
		/// </summary>
		static private MessageType			s_mtMaster		= MessageType.All;

		/// <summary>
		/// Reads and writes are locked; a change affects only messages filtered afterwards.
		/// </summary>
		static public MessageType MasterFilter {
			get {
				lock(s_objLock) { return s_mtMaster; }
			}
			set {
				lock(s_objLock) { s_mtMaster = value; }
			}
		}

		/// <summary>
		/// The first access creates the collection under the lock, and every later access returns
		/// that same instance.
		/// </summary>
		static public LogSinkCollection Sinks {
			get {
				lock(s_objLock) {
					if(s_lscSinks == null) { s_lscSinks = new LogSinkCollection(); }
					return s_lscSinks;
				}
			}
		}

		static public LogCache CreateCache() {
			// The cache type is already narrowed by the master and sink filters, so it is None
			// when no sinks exist.
			return new LogCache(_FilterType(s_mtMaster));
		}

		static public LogCache CreateCache(MessageType mtOverride) {
			// The override is used unfiltered; each sink still applies its own mask when the cache
			// is written.
			return new LogCache(mtOverride);
		}

		static public void WriteCache(LogCache logCache, bool bClearMessages) {
			// Returning here on null avoids touching Sinks, which would create the collection.
			if(logCache == null) { return; }
			Sinks.Write(logCache, bClearMessages);
		}

		static public bool CanWrite(MessageType mtType) {
			// Lets callers skip building a message that would be dropped; true only if some bit of
			// mtType is in both the master filter and at least one sink's filter.
			return _FilterType(mtType) != MessageType.None;
		}

		static public void Write(LogMessage lmOut) {
			// The message's own type is narrowed, e.g. Error | Warning with sinks taking only
			// Error becomes Error; SetType stores that before the collection writes and then
			// clears the message.
			MessageType mtType = _FilterType(lmOut.Type);
			if(mtType != MessageType.None) {
				lmOut.SetType(mtType);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(LogMessage lmOut, MessageType mtType) {
			// The given type replaces the message's own type once it passes.
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				lmOut.SetType(mtType);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage) {
			// With no type given the master filter is the request, so the message may carry
			// several bits, e.g. master All and sinks Error and Warning give Error | Warning.
			MessageType mtType = _FilterType(s_mtMaster);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource) {
			MessageType mtType = _FilterType(s_mtMaster);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, string strCategory) {
			MessageType mtType = _FilterType(s_mtMaster);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, MessageType mtType) {
			// Typed overloads filter the caller's type instead of the master filter; they differ
			// only in which LogMessage constructor gets the source, category and extra info.
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, string strCategory, MessageType mtType) {
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, MessageType mtType) {
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, AdditionalInfo aiExtraInfo) {
			// The AdditionalInfo goes into the LogMessage constructor; each matching sink may then
			// replace it through MakeExtraInfo when the message is written.
			MessageType mtType = _FilterType(s_mtMaster);
			if(mtType != MessageType.None) {
				LogMessage lmOut = new LogMessage(aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(s_mtMaster);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(s_mtMaster);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, AdditionalInfo aiExtraInfo, MessageType mtType) {
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType mtType) {
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void Write(string strMessage, AdditionalInfo aiExtraInfo, MessageType mtType) {
			mtType = _FilterType(mtType);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteInformation(string strMessage) {
			// Fixed-type helpers pass a single type, so the result is that type or None, e.g.
			// Information is dropped when the master filter or every sink excludes it.
			MessageType mtType = _FilterType(MessageType.Information);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteInformation(string strMessage, string strSource) {
			MessageType mtType = _FilterType(MessageType.Information);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteInformation(string strMessage, string strSource, string strCategory) {
			MessageType mtType = _FilterType(MessageType.Information);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteInformation(string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Information);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteInformation(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Information);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteInformation(LogMessage lmOut) {
			// The caller's message type is overwritten with Information when it passes.
			MessageType mtType = _FilterType(MessageType.Information);
			if(mtType != MessageType.None) {
				lmOut.SetType(mtType);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteActivity(string strMessage) {
			// Same pattern as the Information helpers, with the Activity type.
			MessageType mtType = _FilterType(MessageType.Activity);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteActivity(string strMessage, string strSource) {
			MessageType mtType = _FilterType(MessageType.Activity);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteActivity(string strMessage, string strSource, string strCategory) {
			MessageType mtType = _FilterType(MessageType.Activity);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteActivity(string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Activity);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteActivity(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Activity);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteActivity(LogMessage lmOut) {
			MessageType mtType = _FilterType(MessageType.Activity);
			if(mtType != MessageType.None) {
				lmOut.SetType(mtType);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteWarning(string strMessage) {
			// Same pattern, with the Warning type.
			MessageType mtType = _FilterType(MessageType.Warning);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteWarning(string strMessage, string strSource) {
			MessageType mtType = _FilterType(MessageType.Warning);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteWarning(string strMessage, string strSource, string strCategory) {
			MessageType mtType = _FilterType(MessageType.Warning);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteWarning(string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Warning);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteWarning(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Warning);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteWarning(LogMessage lmOut) {
			// The caller's message type is overwritten with Warning when it passes.
			MessageType mtType = _FilterType(MessageType.Warning);
			if(mtType != MessageType.None) {
				lmOut.SetType(mtType);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage) {
			// Same pattern, with the Error type.
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, string strSource) {
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, string strSource, string strCategory) {
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, aiExtraInfo, mtType);
				lmOut.Write(strMessage);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(LogMessage lmOut) {
			// The caller's message type is overwritten with Error when it passes.
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				lmOut.SetType(mtType);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, Exception expError) {
			// Exception overloads write the text, a separator line, then the exception, in that
			// order, into one message.
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(mtType);
				lmOut.Write(strMessage);
				lmOut.WriteSeparatorLine();
				lmOut.WriteException(expError);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, string strSource, Exception expError) {
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, mtType);
				lmOut.Write(strMessage);
				lmOut.WriteSeparatorLine();
				lmOut.WriteException(expError);
				Sinks.Write(lmOut);
			}
		}

		static public void WriteError(string strMessage, string strSource, string strCategory, Exception expError) {
			MessageType mtType = _FilterType(MessageType.Error);
			if(mtType != MessageType.None) {
				LogMessage lmOut	= new LogMessage(strSource, strCategory, mtType);
				lmOut.Write(strMessage);
				lmOut.WriteSeparatorLine();
				lmOut.WriteException(expError);
				Sinks.Write(lmOut);
			}
		}

		static private MessageType _FilterType(MessageType mtSource) {
			// Until Sinks has been read there is no collection and nothing passes; after that an
			// empty collection also gives None because its MasterFilter is None.
			if(s_lscSinks == null) { return MessageType.None; }
			// Example: Warning & All & (Error | Warning) gives Warning; with the master set to
			// Error the result is None and the caller builds no message.
			return mtSource & s_mtMaster & s_lscSinks.MasterFilter;
		}
	} // Logging
} // WelmeLio.Core.Logging
