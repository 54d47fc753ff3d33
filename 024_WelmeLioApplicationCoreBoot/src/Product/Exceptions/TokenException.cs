/*
 * ApplicationException subclass that carries only a message and adds nothing else.
 */
using System;

namespace WelmeLio.ApplicationCore.Boot.Product.Exceptions
	{
	public class TokenException:ApplicationException
		{
		public TokenException ( String strMessage ) : base( strMessage )
			{
			// Empty
			}
		}
	}
