/*
 * Keeps MIME types in a list ordered by MIMEType's default comparison, with no duplicates, filled
 * from single entries or comma-separated text. Every addition goes through _InsertEntry, so order
 * and uniqueness hold. ToString writes the types as "main/sub" joined by ", ".
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    public class MIMETypeList
    {
        #region Private Variables
        private readonly List<MIMEType> _lstTypes = new List<MIMEType>();
        #endregion

        #region Public Functions
        public MIMETypeList(){}
        
        public MIMETypeList(string strCompiledNew)
        {
            Add(strCompiledNew);
        }

        public void Add(MIMEType mtNew)
        {
            _InsertEntry(mtNew);
        }
        
        public void Add(string strCompiledTypes)
        {
            // Pieces are not trimmed before reaching the MIMEType constructor, and text with no
            // comma gives one piece.
            string[] szRaw = strCompiledTypes.Split(',');

            foreach (string strRaw in szRaw)
            {
                _InsertEntry(new MIMEType(strRaw));
            }
        }
        #endregion

        #region Private Functions
        private void _InsertEntry(MIMEType mtNew)
        {
            // A negative result is the complement of the insertion index, so -3 inserts at 2; a
            // match is skipped, ignoring duplicates.
            int iFind = _lstTypes.BinarySearch(mtNew);

            if (iFind < 0)
            {
                _lstTypes.Insert(~iFind, mtNew);
            }
        }
        #endregion

        public override string ToString()
        {
            StringBuilder sReturn = new StringBuilder();
            int iMTCount = 0;
            foreach (MIMEType mtCurrent in _lstTypes)
            {
                if (iMTCount > 0)
                {
                    sReturn.Append(", ");
                }
                sReturn.Append(mtCurrent.MainType);
                sReturn.Append('/');
                sReturn.Append(mtCurrent.SubType);
                iMTCount++;
            }
            return sReturn.ToString();
        }
    }
}
