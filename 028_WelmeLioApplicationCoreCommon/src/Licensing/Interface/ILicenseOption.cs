/*
 * Contract for one licensed option: role, name, optional expiry and validity.
 */
using System;

namespace WelmeLio.ApplicationCore.Common.Licensing.Interface
{
    public interface ILicenseOption
    {
        string Role { get; }
        string Name { get; }
        DateTime? DateExpires { get; }
        Boolean IsValid();
    }

}
