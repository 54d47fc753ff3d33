/*
 * Kinds of collection change, with before-and-after pairs for removal, moves and resets.
 */
namespace WelmeLio.Core.Collections.Events
{
	public enum CollectionChangeAction
	{
		Added,
		Changed,
		Removing,
		Removed,
      Moving,
      Moved,
      Reseting,
      Reset,
	}
}
