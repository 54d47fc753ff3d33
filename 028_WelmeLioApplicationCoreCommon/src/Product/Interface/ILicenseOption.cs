/*
 * Declares a license option: role, name, optional expiry and a validity check.
 */
using System;

namespace WelmeLio.ApplicationCore.Common.Product.Interface
{
    public interface ILicenseOption
    {
        string Role { get; }
        string Name { get; }
        DateTime? DateExpires { get; }
        bool IsValid();
    }// interface
}// namespace
