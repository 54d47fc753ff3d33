using System.IO;
using System.Threading.Tasks;

namespace WelmeLio.Core.Encrypt.Hash.Interface
{
	/// <summary>
	/// Defines a hash function interface that may be used asynchronously. 
	/// That is to say that it defines an async function that takes a stream and computes a fixed 
	/// sized hash of the object.
	/// </summary>
	public interface IHashFunctionAsync : IHashFunction
	{
		/// <summary>
		/// Generates a hash of the data provided as a stream.
		/// </summary>
		/// <param name="data">A stream of data to be hashed.</param>
		/// <returns>A byte array containing the hash.</returns>
		Task<byte[]> ComputeHashAsync(Stream data);
	}
}
