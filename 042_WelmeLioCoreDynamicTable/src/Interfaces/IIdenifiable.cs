/*
 * Declares the contracts for items carrying an ID and for collections that report each item's
 * position.
 */
namespace WelmeLio.Core.DynamicTable.Interfaces
{
	public interface IIdenifiable
	{
		uint ID { get; }
	}
	public interface IIdenifiableCollection<T>
		where T : IIdenifiable
	{
		int GetIndex(T value);
	}
}
