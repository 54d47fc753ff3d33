/*
 * A monitor that does nothing: it always reports itself as executing and ignores every setup,
 * progress and error call.
 */
using System;

namespace WelmeLio.Core.Threading.Background
{
	public class MonitorEmpty : IMonitor
	{
		bool IMonitor.IsExecuting( )
		{
			return true;
		}

		void IMonitor.Initialise( string strName, int intTaskSize )
		{ }

		void IMonitor.Initialise( string strName )
		{ }

		void IMonitor.Initialise( int intTaskSize )
		{ }

		void IMonitor.SetMessageTemplate( string strMessage )
		{ }

		void IMonitor.UpdateProgress( int intTaskPosition )
		{ }

		void IMonitor.UpdateError( Exception expError )
		{ }
	}
}
