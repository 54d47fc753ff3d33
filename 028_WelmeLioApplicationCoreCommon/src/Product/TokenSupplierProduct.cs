/*
 * Exposes company and product text: names come from the execution context, and links and days left
 * come from that context's primary license. When there is no license, each member falls back to a
 * fixed address, the bare name, the plain text or a dash.
 */
using System;

namespace WelmeLio.ApplicationCore.Common.Product
{
  public class TokenSupplierProduct
  {
    //------------
    License _licSource;
    ExecutionContextCommon _eccContext;
    //------------

    
    public
    TokenSupplierProduct(ExecutionContextCommon eccContext)
    {
      _eccContext = eccContext;
      // The license is read once here, so a later change to the context's primary license is not
      // seen.
      _licSource = _eccContext.PrimaryLicense;
    } // TokenSupplierProduct
    

    //============
    // Properties
    //============
    // http://www.codeproject.com/Reference/585/List-of-Predefined-Tokens
    public
    string CompanyWEBAddress
    {
      get 
      { 
        if (_licSource == null)
          return "http://www.vendor.example";

        // Returns only the host name of the license domain, while the no-license fallback is a
        // full address with its scheme.
        return _licSource.Domain.Host;
      }
    } // CompanyWEBAddress
    
    public
    string CompanyName 
    {
      get { return _eccContext.CompanyName; } 
    }


    public
    string CompanyAnchor
    {
      get
      {
        if (_licSource == null)
          return "<a href='http://www.vendor.example'>" + _eccContext.CompanyName + "</a>";

        return _licSource.MakeCompanyAnchor(_eccContext.CompanyName);        
      }
    } // CompanyAnchor


    public
    string ProductName 
    {
      get { return _eccContext.ProductName; } 
    }


    public
    string ProductAnchor
    {
      get
      {
        if (_licSource == null)
          return _eccContext.ProductName;


        return _licSource.MakeProductAnchor(_eccContext.ProductName);        
      }
    } // ProductAnchor


    public
    string DaysToExpire 
    {
      get 
      {
        TimeSpan tspToExpire;

        if (_licSource != null)
        {
          if (_licSource.DateExpires.HasValue)
          {
            // Days left can be fractional or negative. An expiry 36 hours ahead gives 1.50, and a
            // past expiry gives a value below zero, formatted with the current culture's decimal
            // separator.
            tspToExpire = (TimeSpan) (_licSource.DateExpires - DateTime.Now);

            return string.Format("{0:0.00}", tspToExpire.TotalDays);
          } // if
        } // if
        
        return "-"; 
      }
    } // DaysToExpire

    public
    string MakeFeedbackURL(string strText)
    {
      if (_licSource != null)
        return "<a href='" + _licSource.MakeSiteURL("AboutUs/Contact.aspx") + "'>" + strText + "</a>";

      return strText;
    } // MakeFeedbackURL
    //============

  } // TokenSupplierProduct
} // WelmeLio.ApplicationCore.Common.Product
