/*
 * Contract for an indexed, enumerable set of license options that are added, removed and looked up
 * by code, with filters for role options and valid role options.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.Common.Licensing.Interface
{
    public interface ILicenseOptionCollection : IEnumerable<ILicenseOption>
    {
        Int32 Count { get; }
        Int32 Weight { get; }
        ILicenseOption this[Int32 intIndex] { get; }

        ILicenseOption Add(String strCode, String strName);
        /// <summary>
        /// A null expiry date is allowed here.
        /// </summary>
        ILicenseOption Add(String strCode, String strName, DateTime? dtDateExpires);
        Boolean Remove(String strCode);
        void Clear();
        Int32 IndexOf(String strCode);

        Boolean HaveOption(String strCode);
        IEnumerable<ILicenseOption> OptionRoles();
        IEnumerable<ILicenseOption> ValidOptionRoles();
    }
}
