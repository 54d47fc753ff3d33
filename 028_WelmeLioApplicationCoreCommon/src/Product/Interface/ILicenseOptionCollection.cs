/*
 * Declares an indexed, enumerable set of license options looked up by code string, with adding,
 * removing, clearing and two role views.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.Common.Product.Interface
{
    public interface ILicenseOptionCollection : IEnumerable<ILicenseOption>
    {
        int Count
        {
            get;
        }

        int Weight
        {
            get;
        }

        /// <summary>
        /// Indexes by position, whereas Remove, IndexOf and HaveOption locate options by their code
        /// string.
        /// </summary>
        ILicenseOption this[int intIndex]
        {
            get;
        }

        ILicenseOption Add(string strCode, string strName);
        ILicenseOption Add(string strCode, string strName, DateTime? dtDateExpires);
        bool Remove(string strCode);
        void Clear();
        int IndexOf(string strCode);
        bool HaveOption(string strCode);
        IEnumerable<ILicenseOption> OptionRoles();
        IEnumerable<ILicenseOption> ValidOptionRoles();
    }// interface
}// namespace
