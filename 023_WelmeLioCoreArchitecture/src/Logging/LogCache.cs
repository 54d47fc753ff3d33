/*
 * Holds log messages in memory behind a fixed master type mask, so they can be enumerated, counted
 * or drained later. Every write overload first ANDs a requested type with that mask through
 * _FilterType and returns without storing anything when the result is zero. Otherwise it builds a
 * LogMessage carrying the narrowed type, either through LogMessageBuilder or by rebuilding a
 * passed-in message, and hands it to _CacheAdd. One lock object guards the list for appends,
 * counting, the snapshot enumerator and the draining iterator GetMessages. Overloads with no type
 * argument log with the whole master mask as their type.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.Core.Architecture.Logging
{
	/// <summary>
	/// Public enumeration yields stored messages in the order they were accepted. The constructor
	/// is internal, so code outside the assembly cannot create an instance directly.
	/// </summary>
	public class LogCache : IEnumerable<LogMessage>
	{
		/// <summary>
		/// Guards _lstMessages. Every read, append and clear of the list in this class happens
		/// while this lock is held.
		/// </summary>
		private readonly object _objLock = new object();

		/// <summary>
		/// Mask that every requested type is ANDed with. It is readonly, so the filtering rule is
		/// fixed once construction finishes, and the only constructor always replaces the All
		/// initial value with its argument.
		/// </summary>
		private readonly MessageType _mtMaster = MessageType.All;
		/// <summary>
		/// Messages in acceptance order. Nothing removes entries except a clearing pass of
		/// GetMessages, so the list keeps growing until then.
		/// </summary>
		private readonly List<LogMessage> _lstMessages = new List<LogMessage>();
		internal LogCache(MessageType mtMaster)
		{
			_mtMaster = mtMaster;
		}

		/// <summary>
		/// Reports the mask fixed at construction, which decides which type bits any write can
		/// keep.
		/// </summary>
		public MessageType MasterFilter => _mtMaster;

		/// <summary>
		/// Enumerates a copy of the list taken under the lock.
		/// </summary>
		public IEnumerator<LogMessage> GetEnumerator()
		{
	  // Because the copy is taken under the lock, iterating the result no longer holds it. Writers
	  // on other threads are not blocked by a slow reader, and messages added afterwards do not
	  // show up in this enumeration.
	  lock (_objLock)
		return new List<LogMessage>(_lstMessages).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
	  // Non-generic enumeration goes through the same snapshot.
	  return GetEnumerator();
		}

		/// <summary>
		/// Runs the same test every write path uses: true when the type shares at least one bit
		/// with the mask. For example, mask 0b0110 and type 0b0100 give 0b0100, so the result is
		/// true; type 0b0001 gives zero, so it is false.
		/// </summary>
		public bool CanWrite(MessageType mtType) { return _FilterType(mtType) != 0U; }


		public void Write(LogMessage lmOut)
		{
	  // Filters on the message's own type. A message carrying several bits keeps only those the
	  // mask allows, e.g. type 0b0011 under mask 0b0110 is stored as 0b0010.
	  MessageType mtTypeFiltered = _FilterType(lmOut.Type);

	  if (mtTypeFiltered == 0U)
		return;

	  // A new LogMessage is built with the same source, category, extra info and text but the
	  // narrowed type, so the stored entry carries the filtered type rather than the one passed
	  // in.
	  lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtTypeFiltered, lmOut.Message);

	  _CacheAdd(lmOut);
		}

		public void Write(LogMessage lmOut, MessageType mtType)
		{
	  // The explicit type replaces the message's own Type entirely, and lmOut.Type is never
	  // consulted. A message built as one type but written with another is stored under the other,
	  // if the mask allows it.
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtTypeFiltered, lmOut.Message);

	  _CacheAdd(lmOut);
		}


		public void Write(string strMessage)
		{
	  // With no type given, the mask itself is the requested type, so the filtered result equals
	  // the mask. The message is dropped only when the mask is zero, and the stored type can carry
	  // several bits, e.g. mask 0b0110 stores 0b0110.
	  MessageType mtTypeFiltered = _FilterType(_mtMaster);

	  if (mtTypeFiltered == 0U)
		return;

	  // The filtered type goes into the builder. The builder then receives the text, and
	  // ToLogMessage produces the entry that _CacheAdd stores.
	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string strMessage,
						  string strSource)
		{
	  MessageType mtTypeFiltered = _FilterType(_mtMaster);

	  if (mtTypeFiltered == 0U)
		return;

	  // Only the builder constructor differs from the single-argument form: source is set on the
	  // builder, while filtering and storing stay the same.
	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string strMessage,
						  string strSource,
						  string strCategory)
		{
	  MessageType mtTypeFiltered = _FilterType(_mtMaster);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string strMessage,
						  string strSource,
						  MessageType mtType)
		{
	  // Same flow as the mask-typed overloads, but the caller's type is narrowed first, so a type
	  // with no bit inside the mask is discarded without any error.
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string strMessage,
						  string strSource,
						  string strCategory,
						  MessageType mtType)
		{
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}


		public void Write(string     strMessage,
						  MessageType mtType)
		{
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string         strMessage,
						  AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(_mtMaster);

	  if (mtTypeFiltered == 0U)
		return;

	  // The AdditionalInfo overloads differ only in which LogMessageBuilder constructor receives
	  // the extra info. Filtering and the append step are unchanged.
	  LogMessageBuilder logMessage = new LogMessageBuilder(aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string         strMessage,
						  string         strSource,
						  AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(_mtMaster);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string         strMessage,
						  string         strSource,
						  string         strCategory,
						  AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(_mtMaster);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string         strMessage,
						  string         strSource,
						  AdditionalInfo aiExtraInfo,
						  MessageType    mtType)
		{
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string         strMessage,
						  string         strSource,
						  string         strCategory,
						  AdditionalInfo aiExtraInfo,
						  MessageType    mtType)
		{
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void Write(string strMessage,
						  AdditionalInfo         aiExtraInfo,
						  MessageType mtType)
		{
	  // Combines the extra-info builder constructor with a caller-supplied type, so the message
	  // survives only if that type overlaps the mask.
	  MessageType mtTypeFiltered = _FilterType(mtType);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}


		public void WriteInformation(string strMessage)
		{
	  // The WriteInformation, WriteActivity, WriteWarning and WriteError families fix the
	  // requested type to one enum member. Each call is stored only when the mask includes bits of
	  // that member, and the stored type is that overlap.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Information);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteInformation(string strMessage,
									 string strSource)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Information);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteInformation(string strMessage,
									 string strSource,
									 string strCategory)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Information);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteInformation(string         strMessage,
									 string         strSource,
									 AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Information);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteInformation(string         strMessage,
									 string         strSource,
									 string         strCategory,
									 AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Information);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}


		public void WriteInformation(LogMessage lmOut)
		{
	  // Whatever type lmOut carried is ignored. The rebuilt message gets the filtered Information
	  // type instead, keeping source, category, extra info and text.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Information);

	  if (mtTypeFiltered == 0U)
		return;

	  lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtTypeFiltered, lmOut.Message);
	  _CacheAdd(lmOut);
		}


		public void WriteActivity(string strMessage)
		{
	  // Same flow as WriteInformation, with Activity as the fixed requested type.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Activity);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteActivity(string strMessage,
								  string strSource)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Activity);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteActivity(string strMessage,
								  string strSource,
								  string strCategory)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Activity);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteActivity(string         strMessage,
								  string         strSource,
								  AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Activity);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteActivity(string         strMessage,
								  string         strSource,
								  string         strCategory,
								  AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Activity);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteActivity(LogMessage lmOut)
		{
	  // Like the other single-type LogMessage overloads, the incoming Type is replaced by the
	  // filtered Activity type.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Activity);

	  if (mtTypeFiltered == 0U)
		return;

	  lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtTypeFiltered, lmOut.Message);
	  _CacheAdd(lmOut);
		}


		public void WriteWarning(string strMessage)
		{
	  // Same flow as WriteInformation, with Warning as the fixed requested type.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Warning);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteWarning(string strMessage,
								 string strSource)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Warning);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteWarning(string strMessage,
								 string strSource,
								 string strCategory)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Warning);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteWarning(string         strMessage,
								 string         strSource,
								 AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Warning);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteWarning(string         strMessage,
								 string         strSource,
								 string         strCategory,
								 AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Warning);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}


		public void WriteWarning(LogMessage lmOut)
		{
	  // The incoming Type is replaced by the filtered Warning type; the remaining fields are
	  // copied as they are.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Warning);

	  if (mtTypeFiltered == 0U)
		return;

	  lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtTypeFiltered, lmOut.Message);
	  _CacheAdd(lmOut);
		}


		public void WriteError(string strMessage)
		{
	  // Same flow as WriteInformation, with Error as the fixed requested type.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteError(string strMessage,
							   string strSource)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteError(string strMessage,
							   string strSource,
							   string strCategory)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteError(string         strMessage,
							   string         strSource,
							   AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteError(string         strMessage,
							   string         strSource,
							   string         strCategory,
							   AdditionalInfo aiExtraInfo)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 aiExtraInfo,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);

	  _CacheAdd(logMessage.ToLogMessage());
		}


		public void WriteError(LogMessage lmOut)
		{
	  // The incoming Type is replaced by the filtered Error type; the remaining fields are copied
	  // as they are.
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  lmOut = new LogMessage(lmOut.Source, lmOut.Category, lmOut.ExtraInfo, mtTypeFiltered, lmOut.Message);
	  _CacheAdd(lmOut);
		}


		public void WriteError(string     strMessage,
							   System.Exception expError)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  // The builder receives three pieces in order: the caller's text, a separator line, then the
	  // exception. The stored message body follows that order.
	  LogMessageBuilder logMessage = new LogMessageBuilder(mtTypeFiltered);
	  logMessage.Write(strMessage);
	  // Written between the text and the exception details so the two parts stay apart in the
	  // body.
	  logMessage.WriteSeparatorLine();
	  logMessage.WriteException(expError);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteError(string     strMessage,
							   string     strSource,
							   System.Exception expError)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  // Same three-part body as the two-argument exception overload, with source set on the
	  // builder.
	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);
	  logMessage.WriteSeparatorLine();
	  logMessage.WriteException(expError);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public void WriteError(string     strMessage,
							   string     strSource,
							   string     strCategory,
							   System.Exception expError)
		{
	  MessageType mtTypeFiltered = _FilterType(MessageType.Error);

	  if (mtTypeFiltered == 0U)
		return;

	  // Same three-part body again, with both source and category set on the builder.
	  LogMessageBuilder logMessage = new LogMessageBuilder(strSource,
											 strCategory,
											 mtTypeFiltered);
	  logMessage.Write(strMessage);
	  logMessage.WriteSeparatorLine();
	  logMessage.WriteException(expError);

	  _CacheAdd(logMessage.ToLogMessage());
		}

		public int CountType(MessageType mtCount)
		{
	  // Counts messages whose type shares any bit with mtCount. Stored type 0b0110 is counted for
	  // mtCount 0b0010 and for 0b0100, and an mtCount of zero always yields 0.
	  int intCount = 0;

	  // Counting under the lock keeps appends from changing the list while the loop runs.
	  lock (_objLock)
		foreach (LogMessage lmTest in _lstMessages)
		  if ((lmTest.Type & mtCount) != 0)
			intCount++;

	  return intCount;
		}

		internal IEnumerable<LogMessage> GetMessages(bool bClearMessages)
		{
	  // As an iterator, none of this runs until the caller starts enumerating. The lock is then
	  // held across every yield until the loop ends or the enumerator is disposed, so writes from
	  // other threads wait for the whole enumeration.
	  lock (_objLock)
		{
		  foreach (LogMessage lmMessage in _lstMessages)
			yield return lmMessage;

		  // Reached only after the caller has enumerated past the last message. Stopping early
		  // leaves the list intact, and with bClearMessages false the list is never changed.
		  if (bClearMessages)
			_lstMessages.Clear();
		}
		}


		private void _CacheAdd(LogMessage logMessage)
		{
	  // Every write overload appends only through here, and the lock orders each append against
	  // counting, snapshots and draining.
	  lock (_objLock)
		_lstMessages.Add(logMessage);
		}

		/// <summary>
		/// Bitwise AND with the mask. A zero result means rejection; a non-zero result is the type
		/// actually stored.
		/// </summary>
		private MessageType _FilterType(MessageType mtSource) { return mtSource & _mtMaster; }
	}
}
