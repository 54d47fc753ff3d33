using System;
using System.Runtime.Serialization;

namespace WelmeLio.Core.IO.FileSystem
{
    /// <summary>Merges and performs weighted test against multiple accept & reject filter collections.</summary>
    [Serializable]
    public class FilterAcceptReject : ISerializable
    {
        private FilterCollection    scFilterAccept;
        private FilterCollection    scFilterReject;
        private Filter[]            afTest;

        /// <summary>
        /// -1 never matches a collection version at first, so the first test always builds the
        /// merged array.
        /// </summary>
        private int                 nVerAccept = -1;
        private int                 nVerReject = -1;

        public FilterAcceptReject()
        {
            scFilterAccept = new FilterCollection(true);
            scFilterReject = new FilterCollection(false);
        }

        #region Serializable members.

        protected FilterAcceptReject(SerializationInfo info, StreamingContext context)
        {
            scFilterAccept = (FilterCollection)info.GetValue("Accept", typeof(FilterCollection));
            scFilterReject = (FilterCollection)info.GetValue("Reject", typeof(FilterCollection));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Accept", scFilterAccept);
            info.AddValue("Reject", scFilterReject);
        }

        #endregion

        public FilterCollection AcceptFilter
        {
            get
            {
                return scFilterAccept;
            }
        }

        public FilterCollection RejectFilter
        {
            get
            {
                return scFilterReject;
            }
        }

        public bool TestFile(File fileTest)
        {
            if (UpdateTestArray())
            {
                // Always accept directories.
                if (fileTest.IsDirectory())
                    return true;

                // Otherwise check if the file is apart of the active set.
                for (int n = 0; n < afTest.Length; n++)
                {
                    // afTest is sorted by weighting, lowest first, so the first match decides;
                    // names matching no filter are rejected when accept filters exist.
                    if (afTest[n].IsMatch(fileTest))
                        return afTest[n].Accept;
                }

                return scFilterAccept.Count == 0;
            }

            // No filters, accept all!
            return true;
        }

        public bool TestFile(string strFileName)
        {
            if (UpdateTestArray())
            {
                // Otherwise check if the file is apart of the active set.
                for (int n = 0; n < afTest.Length; n++)
                {
                    if (afTest[n].IsMatch(strFileName))
                        return afTest[n].Accept;
                }

                return scFilterAccept.Count == 0;
            }

            // No filters, accept all!
            return true;
        }

        private bool UpdateTestArray()
        {
            if ((scFilterAccept.Count > 0) || (scFilterReject.Count > 0))
            {
                // The merged array is only rebuilt when either collection's version changes.
                if ((nVerAccept != scFilterAccept.Version) || (nVerReject != scFilterReject.Version))
                {
                    afTest = new Filter[scFilterAccept.Count + scFilterReject.Count];

                    scFilterAccept.CopyTo(afTest, 0);
                    scFilterReject.CopyTo(afTest, scFilterAccept.Count);

                    // Sorting uses Filter.CompareTo, ordering by weighting and then by expression
                    // text.
                    Array.Sort(afTest);

                    nVerAccept = scFilterAccept.Version;
                    nVerReject = scFilterReject.Version;
                }

                return true;
            }

            // No filters.
            return false;
        }
    }
}
