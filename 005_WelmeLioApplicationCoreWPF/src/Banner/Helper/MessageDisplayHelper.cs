/*
 * Builds the banner's message list from the external products, skipping any whose code the product
 * service reports as not visible and resolving name, description and a product home link through
 * the token processor. As an iterator it does this work each time the result is enumerated, not
 * when the method is called.
 */
using System.Collections.Generic;
using WelmeLio.ApplicationCore.Boot.Model;
using WelmeLio.ApplicationCore.WPF.Banner.Model;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting;

namespace WelmeLio.ApplicationCore.WPF.Banner.Helper
{
  public static class MessageDisplayHelper
  {
    public static IEnumerable<MessageDisplay> FetchMessages(IReadOnlyList<ExternalProductInfo> externalProducts, IAppExternalProductService productService, TokenProcessor tokenProcessor)
    {
      foreach (var product in externalProducts)
      {
        if (productService.IsProductVisible(product.Code))
          yield return new MessageDisplay
          {
            Code = product.Code,
            Icon = product.Icon,
            Title = tokenProcessor.ResolveStringTokens(product.Name, "#Missing#"),
            Message = tokenProcessor.ResolveStringTokens(product.Description, "#Missing#"),
            LinkURL = tokenProcessor.ResolveStringTokens($"<%MakeProductLink('{product.Code}','Home')%>", "#Missing#")
          };
      }
    }
  }
}
