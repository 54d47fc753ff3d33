/*
 * Holds a set of role names compared without regard to case, and answers membership questions
 * against single roles, role lists, license options or comma-separated strings. Derived classes
 * fill the set through the protected Clear and Add, while the internal constructor seeds it from a
 * comma list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using WelmeLio.ApplicationCore.Common.Licensing.Interface;



namespace WelmeLio.ApplicationCore.Common.Licensing
{
internal class AppRoleCollection : IEnumerable<String>
  {
  /// <summary>
  /// The OrdinalIgnoreCase comparer makes "Lite" and "LITE" one entry, so duplicates differing only
  /// in case collapse.
  /// </summary>
  private readonly HashSet<String>  _hashSetRoles = new HashSet<String>(StringComparer.OrdinalIgnoreCase);



  protected AppRoleCollection()
    {
    }



  internal AppRoleCollection(String strRoles)
    {
    _hashSetRoles.UnionWith(this.BreakRolesString(strRoles));
    }



  public int Count
    {
    get
      {
      return _hashSetRoles.Count;
      }
    }



  public IEnumerator<String> GetEnumerator()
    {
    return _hashSetRoles.GetEnumerator();
    }



  System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
    return _hashSetRoles.GetEnumerator();
    }



  public bool HasSingle(String strRole)
    {
    return _hashSetRoles.Contains(strRole);
    }



  public bool HasSingle(ILicenseOption licenseOption)
    {
    return _hashSetRoles.Contains(licenseOption.Role);
    }



  /// <summary>
  /// Overlaps returns false for an empty input.
  /// </summary>
  public bool HasAny(IEnumerable<String> enumRoles)
    {
    return _hashSetRoles.Overlaps(enumRoles);
    }



  public bool HasAny(IEnumerable<ILicenseOption> enumRoles)
    {
    return _hashSetRoles.Overlaps(from r in enumRoles select r.Role);
    }



  public bool HasAny(String strRoles)
    {
    return _hashSetRoles.Overlaps(this.BreakRolesString(strRoles));
    }



  /// <summary>
  /// An empty input is a subset of any set, so HasAll returns true for it.
  /// </summary>
  public bool HasAll(IEnumerable<String> enumRoles)
    {
    return _hashSetRoles.IsSupersetOf(enumRoles);
    }



  public bool HasAll(IEnumerable<ILicenseOption> enumRoles)
    {
    return _hashSetRoles.IsSupersetOf(from r in enumRoles select r.Role);
    }



  public bool HasAll(String strRoles)
    {
    return _hashSetRoles.IsSupersetOf(this.BreakRolesString(strRoles));
    }



  public override string ToString()
    {
    return this.ToString(",");
    }



  public String ToString(String strSeparator)
    { 
    StringBuilder  sbRet   = new StringBuilder();

    // Roles come out in the HashSet's enumeration order, with the separator only between entries.
    foreach(string strRole in _hashSetRoles)
      {
      if(sbRet.Length > 0)
        sbRet.Append(strSeparator);

      sbRet.Append(strRole);
      }

    return sbRet.ToString();
    }



  protected void Clear()
    {
    _hashSetRoles.Clear();
    }



  protected void Add(ILicenseOption licenseOption)
    {
    _hashSetRoles.Add(licenseOption.Role);
    }



  /// <summary>
  /// Splits on commas, trims each piece and drops blanks, so " Lite, ,Pro " yields "Lite" and
  /// "Pro". Because this is an iterator, it runs only when enumerated, and a null string throws at
  /// that point.
  /// </summary>
  protected IEnumerable<String> BreakRolesString(String strRoles)
    {
    String [] ltRoles = strRoles.Split(',');

    foreach(String strRole in ltRoles)
      {
      String  strFoo = strRole.Trim();

      if(!String.IsNullOrEmpty(strFoo))
        yield return strFoo;
      }
    }
  }
}
