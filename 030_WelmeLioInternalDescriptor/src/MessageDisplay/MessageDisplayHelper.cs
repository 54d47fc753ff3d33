/*
 * Builds display entries from product descriptions first and then general messages, running their
 * text and links through a caller-supplied TokenProcessor. FetchMessages is an iterator, so the
 * collections are created and loaded only when a caller starts enumerating, and again on each new
 * enumeration. One HashSet holds the codes to skip and is refilled between the two phases.
 */
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Internal.Descriptor.Collection;
using WelmeLio.Internal.Descriptor.Information;
using WelmeLio.Internal.Descriptor.Information.Product;
using System.Collections.Generic;

namespace WelmeLio.Internal.Descriptor.MessageDisplay
{
    public static class MessageDisplayHelper
    {
        public static IEnumerable<MessageDisplay> FetchMessages(string productCodeExclude, string messageCodeExclude, TokenProcessor tokenProcessor)
        {
            ProductInfoCollection products = new ProductInfoCollection();
            ProductMessageCollection productMessages = new ProductMessageCollection();
            HashSet<string> setCodesExclude = new HashSet<string>();

            // prepare products
            setCodesExclude.Clear();
            setCodesExclude.Add(productCodeExclude);
            // These four product codes are always skipped in addition to productCodeExclude. A
            // null argument simply becomes one more entry in the set.
            setCodesExclude.Add("EDITR");
            setCodesExclude.Add("DATA-TOOLS");
            setCodesExclude.Add("UTIL-LIC");
            setCodesExclude.Add("VF-SCPTED");
            products.AddFromContainingAssembly(typeof(ProductInfoLicenseTool));

            // Products carry no link of their own here. The link is a MakeProductLink token built
            // from the code, so "RENAM" gives "<%MakeProductLink('RENAM','Home')%>" before
            // resolution.
            foreach (var item in products)
                if (!setCodesExclude.Contains(item.Code))
                    yield return new MessageDisplay
                    {
                        Code = item.Code,
                        Icon = item.Icon,
                        Title = tokenProcessor.ResolveStringTokens(item.Name, "#Missing#"),
                        Message = tokenProcessor.ResolveStringTokens(item.Description, "#Missing#"),
                        LinkURL = tokenProcessor.ResolveStringTokens($"<%MakeProductLink('{item.Code}','Home')%>", "#Missing#"),
                    };

            // prepare messages
            setCodesExclude.Clear();
            // Clearing the set first means product exclusions cannot hide a message that shares a
            // code, so only messageCodeExclude applies here.
            setCodesExclude.Add(messageCodeExclude);
            productMessages.AddFromContainingAssembly(typeof(ProductInfoLicenseTool));

            foreach (var item in productMessages)
                if (!setCodesExclude.Contains(item.Code))
                    yield return new MessageDisplay
                    {
                        Code = item.Code,
                        Icon = item.Icon,
                        Title = tokenProcessor.ResolveStringTokens(item.Title, "#Missing#"),
                        Message = tokenProcessor.ResolveStringTokens(item.Message, "#Missing#"),
                        LinkURL = tokenProcessor.ResolveStringTokens(item.LinkURL, "#Missing#"),
                    };
        }
    }
}
