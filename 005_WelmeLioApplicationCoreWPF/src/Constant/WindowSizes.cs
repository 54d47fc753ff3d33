/*
 * Integer window dimension constants for main and utility windows plus a minimum size.
 */
using System;

namespace WelmeLio.ApplicationCore.WPF.Constant
{
	public class WindowSizes
	{
		public const Int32	MAIN_WIDTH		= 1600;
		public const Int32	MAIN_HEIGHT		= 1000;
		public const Int32	UTILITY_WIDTH	= 900;
		public const Int32	UTILITY_HEIGHT	= 700;
		public const Int32	MIN_WIDTH		= 300;
		public const Int32	MIN_HEIGHT		= 250;
	}
}
