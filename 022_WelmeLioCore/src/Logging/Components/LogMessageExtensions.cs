/*
 * Appends an exception's full ToString text, stack trace included, followed by a line break.
 */
using System;

namespace WelmeLio.Core.Logging.Components
{
	public static class LogMessageExtensions
	{
		public static void WriteException( this LogMessage lmTarget, Exception expError )
		{
			lmTarget.WriteLine( expError.ToString() );
		}
	}
}
