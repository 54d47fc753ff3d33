/*
 * Defines an application exception carrying a message and a wrapped inner exception.
 */
using System;

namespace WelmeLio.Core.Architecture.Threading.Extras
{
	public class DelayedThreadException : ApplicationException
	{
		public DelayedThreadException(string strMessagem, Exception expInner)
			: base(strMessagem, expInner)
		{ }
	}
}
