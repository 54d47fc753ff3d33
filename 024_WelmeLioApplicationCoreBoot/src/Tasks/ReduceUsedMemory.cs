using System.Diagnostics;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Specific;
namespace WelmeLio.ApplicationCore.Boot.Tasks
	{
	///<summary>
	///Provides ability to run the cleanup memory action.
	///</summary>
	public class ReduceUsedMemory : IAsynAction<Message, Reply>
		{
		///<summary>Constructor ReduceUsedMemory</summary>
		public ReduceUsedMemory()
			{ }

		///<see cref="IAsynAction{TMessage, TReply}"/>
		public void Initialise(Monitor<Message, Reply> monitor)
			{ }

		///<see cref="IAsynAction{TMessage, TReply}"/>
		public void Execute(Monitor<Message, Reply> monitor)
			{
			try
				{
				// The collection runs first so the working-set trim below releases pages the GC
				// has just freed.
				System.GC.Collect();
				using (Process currentProcess = Process.GetCurrentProcess())
					{
					// Setting the maximum to the current minimum makes the OS trim the working
					// set; pages come back on demand.
					currentProcess.MaxWorkingSet = currentProcess.MinWorkingSet;
					}
				}
			catch
				{
				//insure we do not get issues outside normal critical errors
				}
			}
		///<see cref="IAsynAction{TMessage, TReply}"/>
		public void Abandon()
			{ }
		}
	}
