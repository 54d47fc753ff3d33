/*
 * Rebuilds the role set from a group of licenses and counts lite and pro roles along the way, so
 * callers can ask whether the result is lite.
 */
using System.Collections.Generic;

using WelmeLio.ApplicationCore.Common.Licensing.Interface;
using WelmeLio.ApplicationCore.Common.Licensing.Record;



namespace WelmeLio.ApplicationCore.Common.Licensing
{
internal class AppRoleCollectionLicense : AppRoleCollection
  {
  private  int  _intLiteCount;
  private  int  _intProCount;



  internal bool IsLiteVisually()
    {
    // True when there are no roles or none of them counted as pro.
    if(this.Count == 0)
      return true;

    if(_intProCount > 0)
      return false;

    return true;
    }



  internal bool IsLiteFunctionaly()
    {
    if(this.Count == 0)
      return true;

    if(_intProCount > 0)
      return false;

    return true;
    }



  internal void SetFromLicenses(IEnumerable<License> enumLicense)
    {
    // Resets the counts and roles so repeated calls reflect only the latest licenses. Only
    // licenses that are SignedValid with ValidationStatus Valid contribute.
    _intLiteCount = 0;
    _intProCount  = 0;

    this.Clear();

    foreach(License lr in enumLicense)
      {
      if(lr.Status == LicenseStatus.SignedValid && lr.ValidationStatus == LicenseValidationStatus.Valid)
        {
        foreach(ILicenseOption lo in lr.ValidOptionRoles())
          {
          switch(lo.Role)
            {
            case License.ROLE_LITE:
              _intLiteCount++;
            break;

            case License.ROLE_PRO_FULL:
              // PRO_FULL counts as pro only on a license without expiry. An expiring PRO_FULL role
              // is still added to the set but counts toward neither total.
              if(lr.DateExpires == null)
                _intProCount++;
            break;

            default:
              // Any role other than LITE and PRO_FULL, FREE included, counts as pro.
              _intProCount++;
            break;
            }

          this.Add(lo);
          }
        }
      }
    }



  public AppRoleCollectionLicense()
    {

    }
  }
}
