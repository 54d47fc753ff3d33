/*
 * Supplies company and product names or link markup, using the primary license taken at
 * construction and falling back to plain names when there is none.
 */
using System;
using WelmeLio.ApplicationCore.Common;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Internal.Descriptor.Interface;

namespace WelmeLio.ApplicationCore.Forms.Product
  {
  internal class TokenSupplierProductInfo
    {
    private readonly License                _licSource;
    private readonly ExecutionContextCommon _eccContext;
    private readonly IProductInfo           _piCurrent;

    public TokenSupplierProductInfo(ExecutionContextCommon eccContext, IProductInfo piCurrent)
      {
      _eccContext = eccContext;
      _piCurrent  = piCurrent;

      // The license is read once here, so a later license change is not seen by this object.
      _licSource  = _eccContext.PrimaryLicense;
      }

    public String CompanyAnchor
      {
      get
        {
        if (_licSource == null)
          return (_eccContext.CompanyName);

        return (_licSource.MakeCompanyAnchor(_eccContext.CompanyName));
        }
      }

    public String CurrentProductAnchor
      {
      get
        {
        if (_licSource == null)
          return (_eccContext.ProductName);

        return (_licSource.MakeProductAnchor(_eccContext.ProductName));
        }
      }

    /// <summary>
    /// Unlike CurrentProductAnchor, this property and ProductAnchor take the name from the supplied
    /// product info, not from the context.
    /// </summary>
    public String ProductName
      {
      get { return (_piCurrent.Name); }
      }

    public String ProductAnchor
      {
      get
      {
        if (_licSource == null)
          return (_piCurrent.Name);
        // Wraps the name in an HTML anchor to the license's Home product link.
        return ("<a href='" + _licSource.MakeProductLink("Home") + "'>" + _piCurrent.Name + "</a>");
      }
      }
    }
  }
