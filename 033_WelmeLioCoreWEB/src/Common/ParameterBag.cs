/*
 * Holds named string parameters whose names match case-insensitively, with null and empty strings
 * both counting as empty values. The static helpers build a new bag and fill it through the
 * parsing extension methods, one for attribute-style text and one for URL query text. ToString
 * writes the bag back out in the attribute-style form.
 */
#region Imports

using System;
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

using WelmeLio.Core.WEB.Extensions;

#endregion

namespace WelmeLio.Core.WEB.Common;

public class ParameterBag : ValueListBase<string, string>
  {
  #region Construction

  public ParameterBag() : base(false, StringComparer.OrdinalIgnoreCase)
    {

    }

  public ParameterBag(IEnumerable<KeyValuePair<string, string>> bagCopy) : base(false, StringComparer.OrdinalIgnoreCase, bagCopy)
    {

    }

  #endregion

  #region Methods
  public bool ValueEquals (string strName, string strCompare)
    {
    return string.Compare(this._Get(strName, string.Empty), strCompare, StringComparison.OrdinalIgnoreCase) == 0;
    }

  public bool HasValue(string strName)
    {
    return Contains(strName, v=> !string.IsNullOrEmpty(v));
    }

  public bool HasAnyValue (string[] strName)
    {
    return ContainsAny(strName, v => !string.IsNullOrEmpty(v));
    }
  public bool ContainsValue(string strName, string strValue)
    {
    // The comparison ignores case, so a stored "Yes" matches "yes".
    return Contains(strName, v => string.Compare(v, strValue, StringComparison.OrdinalIgnoreCase) == 0);
    }
    #endregion

  #region Properties

  protected override string EmptyValue => string.Empty;
  #endregion

  #region implementation
  protected override bool IsEmptyValue(string tValue)
    {
    return string.IsNullOrEmpty(tValue);
    }
    #endregion

  #region Helper Functions

  public static ParameterBag ParseParams (string strSource)
    {
    ParameterBag oResult= new ParameterBag();
    // A null or empty source returns early and leaves the bag empty.
    oResult.AddFromHTMLParams (strSource);
    return oResult; 
    }

  public static ParameterBag ParseQuery(string strSource, Func<string,string> funcDecode)
    {
    ParameterBag oResult = new ParameterBag();
    // Only text after the first '?' is read if one is present, and funcDecode is applied to both
    // names and values.
    oResult.AddFromHTMLQuery(strSource,funcDecode);
    return oResult;
    }
  #endregion

  #region Standard Object Overrides
  public override string ToString()
		{
        // Pairs are joined by spaces as name="value", or in single quotes when the value holds a
        // double quote.
        return this.ToHTMLParams();
    }
    #endregion
  }
