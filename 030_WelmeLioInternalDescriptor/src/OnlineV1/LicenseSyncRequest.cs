/*
 * Sends a machine identifier with an array of certificate strings; no environment fields are
 * filled here.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class LicenseSyncRequest : IParameter
	{
		public string MachineID;
		public string[] Certificates;
	}
}
