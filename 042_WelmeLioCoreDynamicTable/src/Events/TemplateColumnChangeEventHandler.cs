/*
 * Handler signature for changes to a TemplateColumnCollection, which is the sender.
 */
using WelmeLio.Core.DynamicTable.ReportSource.Template;

namespace WelmeLio.Core.DynamicTable.Events
{
  public delegate void TemplateColumnChangeEventHandler(TemplateColumnCollection sender, TemplateColumnChangeEventArgs e);
}
