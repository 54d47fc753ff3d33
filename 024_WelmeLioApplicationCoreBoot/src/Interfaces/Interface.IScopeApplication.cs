/*
 * Declares three application hooks: initialise, start, and close with an Exception.
 */
using System;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
	public interface IScopeApplication
	{
		void InitialiseApplication();

		void StartApplication();

		void CloseApplication(Exception expError);
	}
}
