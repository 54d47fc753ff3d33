/*
 * Keeps a set of role names matched by ordinal, case-insensitive comparison, and answers whether
 * it holds one, any or all of a given set of roles. Roles come in as a comma-separated string
 * split by BreakRolesString. Derived classes can also fill the set one option at a time through
 * the protected Clear and Add. Every query form is reduced to role names before the set operation
 * runs, whether it is a string, a list of names, a list of options or another comma string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing
{
    internal class AppRoleCollection : IEnumerable<string>
    {
        /// <summary>
        /// Because of the ignore-case comparer, "Pro" and "PRO" are one entry, and the casing added
        /// first is the one ToString prints.
        /// </summary>
        private readonly HashSet<string> _hashSetRoles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected AppRoleCollection()
        {

        }

        /// <summary>
        /// UnionWith enumerates the split roles at once and collapses duplicates, so "pro,
        /// Lite,PRO" gives a Count of 2.
        /// </summary>
        internal AppRoleCollection(string strRoles)
        {
            _hashSetRoles.UnionWith(BreakRolesString(strRoles));
        }

        public int Count
        {
            get
            {
                return _hashSetRoles.Count;
            }
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _hashSetRoles.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _hashSetRoles.GetEnumerator();
        }

        public bool HasSingle(string strRole)
        {
            return _hashSetRoles.Contains(strRole);
        }

        public bool HasSingle(ILicenseOption licenseOption)
        {
            return _hashSetRoles.Contains(licenseOption.Role);
        }

        public bool HasAny(IEnumerable<string> enumRoles)
        {
            // An empty input gives false, since nothing can overlap it.
            return _hashSetRoles.Overlaps(enumRoles);
        }

        public bool HasAny(IEnumerable<ILicenseOption> enumRoles)
        {
            return _hashSetRoles.Overlaps(enumRoles.Select(r => r.Role));
        }

        public bool HasAny(string strRoles)
        {
            return _hashSetRoles.Overlaps(BreakRolesString(strRoles));
        }

        public bool HasAll(IEnumerable<string> enumRoles)
        {
            // An empty input gives true, as every set is a superset of the empty set, so
            // HasAll("") and HasAll(" , ") are both true.
            return _hashSetRoles.IsSupersetOf(enumRoles);
        }

        public bool HasAll(IEnumerable<ILicenseOption> enumRoles)
        {
            return _hashSetRoles.IsSupersetOf(enumRoles.Select(r => r.Role));
        }

        public bool HasAll(string strRoles)
        {
            return _hashSetRoles.IsSupersetOf(BreakRolesString(strRoles));
        }

        public override string ToString()
        {
            return ToString(",");
        }

        /// <summary>
        /// Roles come out in the set's enumeration order, which need not match the order they were
        /// added in. The separator goes only between entries, so an empty set yields an empty
        /// string.
        /// </summary>
        public string ToString(string strSeparator)
        {
            StringBuilder sbOutput = new StringBuilder();

            foreach (string strRole in _hashSetRoles)
            {
                if (sbOutput.Length > 0)
                {
                    sbOutput.Append(strSeparator);
                }
                sbOutput.Append(strRole);
            }

            return sbOutput.ToString();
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
        /// Splits on commas only, trims each piece and skips blanks, so " pro, ,lite " yields "pro"
        /// and "lite". Because this is an iterator, a null string throws only when the result is
        /// enumerated.
        /// </summary>
        protected IEnumerable<string> BreakRolesString(string strRoles)
        {
            foreach (string strSplitRole in strRoles.Split(new[] { ',' }))
            {
                string strTrimRole = strSplitRole.Trim();

                if (!string.IsNullOrEmpty(strTrimRole))
                {
                    yield return strTrimRole;
                }
            }
        }
    }
}
