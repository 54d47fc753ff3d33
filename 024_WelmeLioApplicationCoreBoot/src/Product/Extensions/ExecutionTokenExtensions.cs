/*
 * Gives display text for an ExecutionToken's Status: the enum name passed through AddSpace. A null
 * token gives an empty string, so the method can be called on a missing token.
 */
using System;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Product.Extensions
	{
	public static class ExecutionTokenExtensions
		{
		/// <summary>Return a readble description of the <see cref="ExecutionToken.Status"/> </summary>
		public static String GetStatusDescription ( this ExecutionToken license )
			{
			if ( license == null )
				{
				return String.Empty;
				}
			return license.Status.ToString().AddSpace();
			}		
		}
	}
