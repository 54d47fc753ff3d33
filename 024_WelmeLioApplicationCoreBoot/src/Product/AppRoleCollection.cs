/*
 * Holds a set of role names compared without regard to case and answers membership questions about
 * single roles, role lists, license options or comma-separated strings. The public constructor
 * parses such a string through BreakRolesString. The protected constructor leaves the set empty
 * for a derived class that fills it through Clear and Add. Every query reduces its input to plain
 * role names before asking the underlying HashSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.ApplicationCore.Boot.Product.Interface;

namespace WelmeLio.ApplicationCore.Boot.Product
{
    internal class AppRoleCollection : IEnumerable<string>
    {
        /// <summary>
        /// OrdinalIgnoreCase makes "lite" and "LITE" one entry and makes every lookup below
        /// case-insensitive.
        /// </summary>
        private readonly HashSet<string> _hashSetRoles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected AppRoleCollection()
        {
        }
        internal AppRoleCollection(string strRoles)
        {
            _hashSetRoles.UnionWith(BreakRolesString(strRoles));
        }
        public int Count => _hashSetRoles.Count;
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

        /// <summary>
        /// True when at least one given role is held; an empty sequence gives false.
        /// </summary>
        public bool HasAny(IEnumerable<string> enumRoles)
        {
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
        /// <summary>
        /// True when every given role is held; an empty sequence, or a string with no roles in it,
        /// gives true.
        /// </summary>
        public bool HasAll(IEnumerable<string> enumRoles)
        {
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
        /// Roles come out in the set's enumeration order, which is not sorted. The separator goes
        /// only between items, so an empty set gives an empty string.
        /// </summary>
        public string ToString(string strSeperator)
        {
            StringBuilder sbString;
            sbString = new StringBuilder();
            foreach(string strIter in _hashSetRoles)
            {
                if (sbString.Length > 0)
                    sbString.Append(strSeperator);
                sbString.Append(strIter);
            }
            return sbString.ToString();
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
        /// Splits on commas, trims each piece and drops empty ones, so " LITE, ,free " yields
        /// "LITE" and "free". The work is deferred until enumeration, so a null string throws only
        /// then; the set operations above enumerate at once.
        /// </summary>
        protected IEnumerable<string> BreakRolesString(string strRoles)
        {
            string strTrimmedRole;
            foreach (string strRole in strRoles.Split(','))
            {
                strTrimmedRole = strRole.Trim();
                if (!string.IsNullOrEmpty(strTrimmedRole))
                    yield return strTrimmedRole;
            }
        }
    }
}
