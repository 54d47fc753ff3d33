/*
 * Internal hooks that attach a node to an HTMLNodeCollection and detach it from one.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Navigation;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  // internal interface
  internal interface IHTMLNode_Int
  {
    void OwnerAttatch( HTMLNodeCollection nodeCollection );

    void OwnerDetatch( HTMLNodeCollection nodeCollection );
  }
}
