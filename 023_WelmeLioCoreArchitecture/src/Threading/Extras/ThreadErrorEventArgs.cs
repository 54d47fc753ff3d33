using System;

namespace WelmeLio.Core.Architecture.Threading.Extras
{
	/// <summary>
	/// An event encapsulating an error which occured inside a thread.
	/// </summary>
	public class ThreadErrorEventArgs : EventArgs
	{
		private readonly Exception _expError;

		/// <summary>
		/// Constructed only inside this assembly; subscribers just read Error.
		/// </summary>
		internal ThreadErrorEventArgs(Exception expError)
		{
			_expError = expError;
		}

		/// <summary>
		/// The error which occured in the thread.
		/// </summary>
		public Exception Error { get { return _expError; } }
	}
}
