/*
 * Contract for view models told that their parent's model is changing and has changed.
 */
namespace WelmeLio.Core.MVVM.EntityRelationship.Interface
{
  public interface IChildViewModel
  {
    void ParentModelChanging();
    void ParentModelChanged();
  }
}
