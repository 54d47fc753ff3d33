/*
 * Holds a set of role names, built from a comma-separated string or added by a derived class, and
 * answers membership questions about single roles, role lists, license options or another
 * comma-separated string. Every check goes through one case-insensitive HashSet. Every string
 * input is first split and trimmed by BreakRolesString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using WelmeLio.ApplicationCore.Common.Product.Interface;

namespace WelmeLio.ApplicationCore.Common.Product
{
    internal class AppRoleCollection : IEnumerable<string>
    {
        #region Private Members

        /// <summary>
        /// With an ordinal, case-insensitive comparer, spellings that differ only in case count as
        /// one role: the first one added is kept and later ones are ignored.
        /// </summary>
        private readonly HashSet<string> _hashSetRoles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Public API

        protected AppRoleCollection() { }

        internal AppRoleCollection(string strRoles)
        {
            // Example: " Admin, ,user,ADMIN" yields Admin, user and ADMIN, and the set ends with
            // two roles, Admin and user.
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

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _hashSetRoles.GetEnumerator();
        }
        public bool HasSingle(string strRole)
        {
            return (_hashSetRoles.Contains(strRole));
        }

        public bool HasSingle(ILicenseOption licenseOption)
        {
            return (_hashSetRoles.Contains(licenseOption.Role));
        }

        public bool HasAny(IEnumerable<string> enumRoles)
        {
            return (_hashSetRoles.Overlaps(enumRoles));
        }

        public bool HasAny(IEnumerable<ILicenseOption> enumRoles)
        {
            return (_hashSetRoles.Overlaps(enumRoles.Select(r => r.Role)));
        }

        public bool HasAny(string strRoles)
        {
            return (_hashSetRoles.Overlaps(BreakRolesString(strRoles)));
        }

        public bool HasAll(IEnumerable<string> enumRoles)
        {
            return (_hashSetRoles.IsSupersetOf(enumRoles));
        }

        public bool HasAll(IEnumerable<ILicenseOption> enumRoles)
        {
            return (_hashSetRoles.IsSupersetOf(enumRoles.Select(r => r.Role)));
        }

        /// <summary>
        /// An empty or comma-only string yields no roles, so HasAll returns true for it while
        /// HasAny with the same string returns false.
        /// </summary>
        public bool HasAll(string strRoles)
        {
            return (_hashSetRoles.IsSupersetOf(BreakRolesString(strRoles)));
        }

        public override string ToString()
        {
            return this.ToString(",");
        }

        /// <summary>
        /// Order follows HashSet enumeration, which is not guaranteed. The separator goes only
        /// between items, and an empty set gives an empty string.
        /// </summary>
        public string ToString(string strSeperator)
        {
            StringBuilder builder = new StringBuilder();

            foreach (string s in _hashSetRoles)
            {
                if (builder.Length > 0)
                {
                    builder.Append(strSeperator);
                }
                builder.Append(s);
            }

            return (builder.ToString());
        }

        #endregion

        #region Protected Methods

        protected void Clear()
        {
            _hashSetRoles.Clear();
        }

        protected void Add(ILicenseOption licenseOption)
        {
            _hashSetRoles.Add(licenseOption.Role);
        }

        /// <summary>
        /// As a lazy iterator, Split runs only when the result is enumerated, so a null strRoles
        /// fails at that point rather than at the call. Only commas separate roles, and pieces that
        /// are empty after trimming are skipped.
        /// </summary>
        protected IEnumerable<string> BreakRolesString(string strRoles)
        {
            string[] arroles = strRoles.Split(new char[] { ',' });
            foreach (string strItem in arroles)
            {
                string strRole = strItem.Trim();
                if (string.IsNullOrEmpty(strRole))
                    continue;
                yield return strRole;
            }
        }
        #endregion
    }
}
