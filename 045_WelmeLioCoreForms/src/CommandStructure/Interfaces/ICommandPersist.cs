namespace WelmeLio.Core.Forms.CommandStructure.Interfaces
{
	/// <summary>
	/// Marks a command whose change must be saved; CommandList.ContainsPersistCommands looks for it.
	/// </summary>
	public interface ICommandPersist
	{
	}
}
