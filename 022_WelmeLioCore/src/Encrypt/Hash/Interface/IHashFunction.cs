using System.IO;

namespace WelmeLio.Core.Encrypt.Hash.Interface
{
	/// <summary>
	/// Defines a hash function interface. That is to say that it defines a function that takes an
	///  arbitrary size object of data and computes a fixed sized hash of the object.
	/// </summary>
	public interface IHashFunction
	{
		/// <summary>
		/// The size in bytes of the returned hash.
		/// </summary>
		int HashSize { get; }

		/// <summary>
		/// Generates a hash of the data provided.
		/// </summary>
		/// <param name="data">A byte array of that to be hashed.</param>
		/// <returns>A byte array containing the hash.</returns>
		byte[] ComputeHash(byte[] data);

		/// <summary>
		/// Generates a hash of the data provided as a stream.
		/// </summary>
		/// <param name="data">A stream of data to be hashed.</param>
		/// <returns>A byte array containing the hash.</returns>
		byte[] ComputeHash(Stream data);
	}
}
