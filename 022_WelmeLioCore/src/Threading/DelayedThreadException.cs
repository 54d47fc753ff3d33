using System;

namespace WelmeLio.Core.Threading {
	/// <summary>
	/// The only constructor needs a message and an inner error, which stays available as
	/// InnerException.
	/// </summary>
	public class DelayedThreadException : ApplicationException {

		/// <summary>
		/// Called when when a delayed thread exception occurs.
		/// </summary>
		/// <param name="strMessagem">The strMessagem.</param>
		/// <param name="expInner">The exp inner.</param>
		public DelayedThreadException( string strMessagem, Exception expInner ) : base( strMessagem, expInner ) { }

	}
}
