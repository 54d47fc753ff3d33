using System.Diagnostics;
using WelmeLio.Core.Architecture.Logging.Interface;


namespace WelmeLio.Core.Architecture.Logging.Direct.Listener
{
	/// <summary>
	/// 	A tracing listener that sends its output into a log file.
	/// </summary>
	public class ListenerLogFile : TraceListener
	{
		private readonly LogFile _lfOutput;
		private readonly OutputFormater _tfsFormater = new OutputFormater();


		public ListenerLogFile(LogFile lfOutput)
		{
			_lfOutput = lfOutput;
			// Starting with NeedIndent true makes the base class call WriteIndent before the first
			// write, which copies the indent level across.
			NeedIndent = true;
		}


		public override bool IsThreadSafe
		{
			get {
				return false;
			}
		}

		/// <summary>
		///   Output the text without a newline at the end.
		/// </summary>
		/// <param name="message"></param>
		public override void Write(string message)
		{
			// Text only builds up in the formatter; nothing reaches the file until WriteLine.
			_tfsFormater.Write(message);
		}


		/// <summary>
		///   Output the text with a category to a text writer and set CategorySet to true if the category is not null.
		/// </summary>
		public override void Write(string message, string category)
		{
			_tfsFormater.Write(message, category);
		}


		/// <summary>
		///   Output the text plus a newline at the end.
		/// </summary>
		public override void WriteLine(string message)
		{
			_tfsFormater.WriteLine(message);
			// Sends the whole buffered line to the file and empties the buffer.
			_lfOutput.Write(_tfsFormater);
		}


		/// <summary>
		///   Output the current indent level to a text writer and set NeedIndent to false.
		/// </summary>
		protected override void WriteIndent()
		{
			// The formatter applies this level the next time a line is started.
			_tfsFormater.IndentLevel = IndentLevel;
		}


		/// <summary>
		///   Add a new output listener
		/// </summary>
		/// <param name="lfOutput">Existing LogFile object for output.</param>
		/// <returns>Listeneder that was added (so you can remove it at the end of the program).</returns>
		public static ListenerLogFile AddListener(LogFile lfOutput)
		{
			ListenerLogFile tllfNew = new ListenerLogFile(lfOutput);
			Trace.Listeners.Add(tllfNew);
			return tllfNew;
		}


		/// <summary>
		///   Remove a listenerer from the current TraceSource
		/// </summary>
		/// <param name="tllfRemove">Exisitng LogFile output listener to remove.</param>
		public static void RemoveListener(ListenerLogFile tllfRemove)
		{
			Trace.Listeners.Remove(tllfRemove);
		}

	}
}
