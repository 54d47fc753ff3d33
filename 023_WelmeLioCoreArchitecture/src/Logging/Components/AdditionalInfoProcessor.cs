using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace WelmeLio.Core.Architecture.Logging.Components
{
	/// <summary>
	///   Processes AdditionalInifo flags which identify debug output to apply to
	///   log messages.
	/// </summary>
	public class AdditionalInfoProcessor
	{
		#region Context Object Definition

		/// <summary>
		/// A single reusable cursor that steps through the set bits of a mask, lowest first; Index
		/// counts only the set bits.
		/// </summary>
		public class Context
		{
			private readonly AdditionalInfoProcessor _aifParent;
			private int _intIndex;
			private int _intMaskIndex;
			private string _strValue;
			private uint _unCurrent;
			private uint _unExtraInfo;


			internal Context(AdditionalInfoProcessor aifParent)
			{
				_aifParent = aifParent;
			}


			public int Index
			{
				get {
					return _intIndex;
				}
			}

			public AdditionalInfo Mask
			{
				get {
					return (AdditionalInfo)_unCurrent;
				}
			}
			public string Name
			{
				get {
					return _aifParent.GetMaskName((AdditionalInfo)_unCurrent);
				}
			}
			public string Value
			{
				get {
					return _strValue;
				}
			}

			internal void Reset(AdditionalInfo aiTest)
			{
				_intMaskIndex = -1;
				_intIndex = -1;
				_unExtraInfo = (uint)aiTest;
				_unCurrent = 0;
				_strValue = String.Empty;
			}

			internal bool Advance(out bool bProcess)
			{
				bProcess = false;

				if (_unExtraInfo != 0) {
					_intMaskIndex++;
					// Example: a mask of 0b101 produces items for bit 0 and then bit 2; each bit
					// is cleared once used, so the loop ends when none are left.
					_unCurrent = (uint)(1 << _intMaskIndex);
					if ((_unCurrent & _unExtraInfo) != 0) {
						_strValue = _aifParent.GetMaskValue((AdditionalInfo)_unCurrent);
						_unExtraInfo &= ~(_unCurrent);
						_intIndex++;
						bProcess = true;
					}
					// Returning true for a bit that is not set keeps the loop going; bProcess
					// tells the caller whether to yield this bit.
					return true;
				}

				return false;
			}
		}
		#endregion


		#region Private and Protected Fields

		/// <summary>
		///   Assembly where our log library exists.
		/// </summary>
		private static Assembly s_asmLogLibrary;

		/// <summary>
		///   Assembly where .Net system classes reside.  This will be used as a filter during
		///   call-stack capture (so we can jett lower level call stacks).
		/// </summary>
		private static Assembly s_asmSystem;


		private readonly Context _cIterator;

		/// <summary>
		///   Optional extra fields to append to a message.
		/// </summary>
		private AdditionalInfo _aiExtraInfo;

		/// <summary>
		///   Internal extra info fields to pass to the iterator.
		///   We want to bounce out first-level extra info fields (like call stack,
		///   which require more than a simple override).
		/// </summary>
		private AdditionalInfo _aiExtraInfoInt;

		private string _strComputerName;
		private string _strProcessID;
		private string _strUserName;
		#endregion


		internal AdditionalInfoProcessor()
			: this(AdditionalInfo.None)
		{
		}

		internal AdditionalInfoProcessor(AdditionalInfo aiExtraInfo)
		{
			_cIterator = new Context(this);
			// The setter masks the value to All and takes CallStack out of the set the iterator
			// steps through.
			ExtraInfo = aiExtraInfo;

			// Load these assemblies just once...
			if (s_asmLogLibrary == null) {
				// These two static fields are filled once and shared by all instances.
				s_asmLogLibrary = Assembly.GetExecutingAssembly();
			}
			if (s_asmSystem == null) {
				s_asmSystem = Assembly.GetAssembly(typeof(Trace));
			}
		}


		public AdditionalInfo ExtraInfo
		{
			get {
				return _aiExtraInfo;
			}
			set {
				if (_aiExtraInfo != value) {
					_aiExtraInfo = value & AdditionalInfo.All;
					// CallStack is removed here because it is written separately through the
					// call-stack methods, not as a simple value.
					_aiExtraInfoInt = _aiExtraInfo & (AdditionalInfo)(0x00000000FFFFFFFF & (~(uint)AdditionalInfo.CallStack));
				}
			}
		}

		/// <summary>
		///   True if any of the masks are non-zero.
		/// </summary>
		public bool NeedInfo
		{
			get {
				return (_aiExtraInfoInt & AdditionalInfo.All) != 0;
			}
		}

		/// <summary>
		///   True if above masks include the call-stack flag (or below so we know whether to 
		///   generate and write the call stack into the appropriate temp buffer).
		/// </summary>
		public bool NeedCallStack
		{
			get {
				return (_aiExtraInfo & AdditionalInfo.CallStack) != 0;
			}
		}


		/// <summary>
		///   Enumerate the selected metadata items (call stack excluded), each with its
		///   mask, name and current value.  Items come in order of lowest to highest bit masks.
		/// </summary>
		/// <returns>Returns an ordered set of results.</returns>
		public IEnumerable<Context> ItemsSet
		{
			get {
				// Every enumeration resets and then yields the same shared Context object, so
				// items must be read before the loop moves on and cannot be kept.
				_cIterator.Reset(_aiExtraInfoInt);

				bool bProcess = false;

				while (_cIterator.Advance(out bProcess)) {
					if (bProcess) {
						yield return _cIterator;
					}
				}
			}
		}


		public string TimeStamp
		{
			get {
				return String.Format("{0:HH:mm:ss.fff}", System.DateTime.Now);
			}
		}

		public string UserName
		{
			get {
				if (_strUserName == null) {
					// User, computer and process values are read once and cached; thread values
					// are read on every call because they depend on the calling thread.
					_strUserName = Environment.UserName;
				}
				return _strUserName;
			}
		}

		public string ComputerName
		{
			get {
				if (_strComputerName == null) {
					_strComputerName = Environment.MachineName;
				}
				return _strComputerName;
			}
		}

		public string ThreadName
		{
			get {
				if (String.IsNullOrEmpty(Thread.CurrentThread.Name)) {
					return "(-Anon-)";
				}
				return Thread.CurrentThread.Name;
			}
		}

		public string ThreadID
		{
			get {
				return Thread.CurrentThread.ManagedThreadId.ToString();
			}
		}
		public string ProcessID
		{
			get {
				if (_strProcessID == null) {
					_strProcessID = Process.GetCurrentProcess().Id.ToString();
				}
				return _strProcessID;
			}
		}


		/// <summary>
		///   Format the call stack for inclusion the log message.
		/// </summary>
		/// <param name="strSeparator">Method name separator string.</param>
		/// <returns>Returns a string that has the call records (separated by the separator string).</returns>
		public string BuildFormatedCallStack(string strSeparator)
		{
			StringBuilder sbStamp = new StringBuilder();

			WriteFormatedCallStack(sbStamp, strSeparator, String.Empty, String.Empty);

			return sbStamp.ToString();
		}

		/// <summary>
		///   Format the call stack for inclusion the log message.
		/// </summary>
		/// <param name="strSeparator">Method name separator string.</param>
		/// <param name="strLinePrefix">A string that begins each call record.</param>
		/// <param name="strLineSuffix">A string that completes each call record.</param>
		/// <returns>
		///   Returns a string that has the call stack record (separated by
		///   the separator string, pre/suffixed by their prefix and suffix strings).
		/// </returns>
		public string BuildFormatedCallStack(string strSeparator, string strLinePrefix, string strLineSuffix)
		{
			StringBuilder sbStamp = new StringBuilder();

			WriteFormatedCallStack(sbStamp, strSeparator, strLinePrefix, strLineSuffix);

			return sbStamp.ToString();
		}


		/// <summary>
		///   Format the call stack for inclusion the log message, and write the results
		///   to the specified string buffer.
		/// </summary>
		/// <param name="sbTarget">Formatted results target.</param>
		/// <param name="strSeparator">Method name separator string.</param>
		public void WriteFormatedCallStack(StringBuilder sbTarget, string strSeparator)
		{
			WriteFormatedCallStack(sbTarget, strSeparator, String.Empty, String.Empty);
		}

		/// <summary>
		///   Format the call stack for inclusion the log message, and write the results
		///   to the specified string buffer.
		/// </summary>
		/// <param name="sbTarget">Formatted results target.</param>
		/// <param name="strLinePrefix">A string that begins each call record.</param>
		/// <param name="strSeparator">Method name separator string.</param>
		public void WriteFormatedCallStack(StringBuilder sbTarget, string strSeparator, string strLinePrefix)
		{
			WriteFormatedCallStack(sbTarget, strSeparator, strLinePrefix, String.Empty);
		}

		/// <summary>
		///   Format the call stack for inclusion the log message, and write the results
		///   to the specified string buffer.
		/// </summary>
		/// <param name="sbTarget">Formatted results target.</param>
		/// <param name="strSeparator">Method name separator string.</param>
		/// <param name="strLinePrefix">A string that begins each call record.</param>
		/// <param name="strLineSuffix">A string that completes each call record.</param>
		public void WriteFormatedCallStack(StringBuilder sbTarget, string strSeparator, string strLinePrefix, string strLineSuffix)
		{
			string[] aastrCallSet = BuildCallStack();
			int intI = 0;
			bool bSeparator = !String.IsNullOrEmpty(strSeparator);
			bool bPrefix = !String.IsNullOrEmpty(strLinePrefix);
			bool bSuffix = !String.IsNullOrEmpty(strLineSuffix);

			for (intI = 0; intI < aastrCallSet.Length; intI++) {
				if (bSeparator && (intI > 0)) {
					sbTarget.Append(strSeparator);
				}
				if (bPrefix) {
					sbTarget.Append(strLinePrefix);
				}
				sbTarget.Append(aastrCallSet[intI]);
				if (bSuffix) {
					sbTarget.Append(strLineSuffix);
				}
			}
		}


		/// <summary>
		///   Probe for the bottom of the running .Net assembly.  
		///   Capture the call stack above this point.
		/// </summary>
		/// <returns>
		///   Return an array of strings that represent the debug-relevant portion of the call stack.
		///   Strings are in top-of-stack to bottom-of-stack order.
		///   If debugging symbols are present, the file path and line numbers are returned as well.
		/// </returns>
		public string[] BuildCallStack()
		{
			string[] astrValues = null;
			StackTrace stTrace = new StackTrace(true);
			StackFrame stFrame;
			int intI = 0;
			int intJ = 0;
			StringBuilder sbString = new StringBuilder();
			MethodBase meth;
			int intLine = 0;

			// Discard our stack contribution (probe until our our class no longer appears)...
			for (intI = 0; intI < stTrace.FrameCount; intI++) {
				stFrame = stTrace.GetFrame(intI);
				meth = stFrame.GetMethod();
				// Frames from this library and from the assembly that holds Trace are skipped
				// until the first caller outside both is found.
				if ((meth.Module.Assembly != s_asmLogLibrary) && (meth.Module.Assembly != s_asmSystem)) {
					break;
				}
			}

			// If every frame belongs to those assemblies, intI equals FrameCount and the result is
			// an empty array.
			astrValues = new String[stTrace.FrameCount - intI];

			// Format the reset of the stack into the returned values...
			for (; intI < stTrace.FrameCount; intI++) {
				stFrame = stTrace.GetFrame(intI);
				meth = stFrame.GetMethod();
				sbString.Length = 0;
				// File names and line numbers appear only when debug symbols are available.
				if (!String.IsNullOrEmpty(stFrame.GetFileName())) {
					sbString.Append(stFrame.GetFileName());
					sbString.Append(" - ");
				}
				sbString.Append(meth.ToString());
				intLine = stFrame.GetFileLineNumber();
				if (intLine > 0) {
					sbString.Append(" [line: ");
					sbString.Append(intLine);
					sbString.Append("]");
				}
				astrValues[intJ] = sbString.ToString();
				intJ++;
			}

			return astrValues;
		}

		/// <summary>
		///   Based on the specified mask bit value, probe the metadata variables and return
		///   their right-now value.
		/// </summary>
		public string GetMaskValue(AdditionalInfo aiMask)
		{
			switch (aiMask) {
				case AdditionalInfo.TimeStamp: {
					return TimeStamp;
				}
				case AdditionalInfo.UserName: {
					return UserName;
				}
				case AdditionalInfo.ComputerName: {
					return ComputerName;
				}
				case AdditionalInfo.ThreadName: {
					return ThreadName;
				}
				case AdditionalInfo.ThreadID: {
					return ThreadID;
				}
				case AdditionalInfo.ProcessID: {
					return ProcessID;
				}
				case AdditionalInfo.CallStack: {
					// The call stack has no single value; it is produced by the call-stack methods
					// instead.
					return String.Empty;
				}
				default: {
					return String.Empty;
				}
			}
		}
		/// <summary>
		///   Based on the specified mask bit value, return the name of the metadata value.
		/// </summary>
		public string GetMaskName(AdditionalInfo aiMask)
		{
			switch (aiMask) {
				case AdditionalInfo.TimeStamp: {
					return "Time Stamp";
				}
				case AdditionalInfo.UserName: {
					return "User Name";
				}
				case AdditionalInfo.ComputerName: {
					return "Computer Name";
				}
				case AdditionalInfo.ThreadName: {
					return "Thread Name";
				}
				case AdditionalInfo.ThreadID: {
					return "Thread ID";
				}
				case AdditionalInfo.ProcessID: {
					return "Process ID";
				}
				case AdditionalInfo.CallStack: {
					return "Call Stack";
				}
				default: {
					return String.Empty;
				}
			}
		}
	}
}
