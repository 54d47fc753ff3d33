using DataApp.Shared.Engine.Exchange.Source.Common;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    public static class SourceDescriptorExtensions
    {
        /// <summary>
        /// Opens the source for reading row by row; valueBag (or a new one) goes along with it.
        /// </summary>
        public static ISource CreateSource(this ISourceDescriptor sourceDescriptor, NameValueBagObject valueBag)
        {
            return new TableSource(sourceDescriptor.ReadTable(), valueBag);
        }
    }
}
