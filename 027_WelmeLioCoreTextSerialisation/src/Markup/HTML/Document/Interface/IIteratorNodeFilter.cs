/*
 * Predicate that accepts or rejects a single IHTMLNode.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  public interface IIteratorNodeFilter
  {
    bool FilterNode( IHTMLNode htmlNode );
  }
}
