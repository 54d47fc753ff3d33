/*
 * Wraps one wildcard pattern such as "*.txt", which is turned into an anchored, case-insensitive
 * regex on first match and cached until Expression changes. A weighting built from the share of
 * stars and dots gives the order CompareTo supplies; it is negated when the owning
 * FilterCollection rejects. FilterAcceptReject sorts by that order, so the lowest-weighted
 * matching filter decides a file.
 */
using System;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.IO.FileSystem
{
    public class Filter : IComparable, ICloneable
    {
        private string      strExpression;
        private int         nWeighting;
        private Regex       rgexExpression;
        private FilterCollection fcOwner;

        public Filter(string strExpression)
        {
            this.strExpression = strExpression;
        }

        /// <summary>
        /// Orders by weighting, then by expression text, so a reject filter's negated weight sorts
        /// ahead of accept filters.
        /// </summary>
        public int CompareTo(object obj)
        {
            int nWeighting;
            Filter filterCompare = (Filter)obj;

            UpdateWeighting();
            filterCompare.UpdateWeighting();
            nWeighting = this.nWeighting.CompareTo(filterCompare.nWeighting);

            if (nWeighting == 0)
                nWeighting = strExpression.CompareTo(filterCompare.Expression);

            return nWeighting;
        }

        public object Clone()
        {
            return new Filter(strExpression)
            {
                nWeighting = this.nWeighting,
            };
        }

        public string Expression
        {
            get
            {
                return strExpression;
            }

            set
            {
                if (value.Length == 0)
                    throw new ArgumentOutOfRangeException("Expression", "Cannot have an empty expression");

                if (strExpression != value)
                {
                    // The cached regex and weighting are dropped so both are rebuilt from the new
                    // text, and the owning collection is told of the change.
                    rgexExpression = null;
                    nWeighting = 0;

                    NotifyCollection();
                }

                strExpression = value;
            }
        }

        public bool Accept
        {
            get
            {
                return (fcOwner == null) || fcOwner._Accept;
            }
        }

        public bool IsMatch(File fileTest)
        {
            UpdateExpression();
            return rgexExpression.IsMatch(fileTest.Name);
        }

        public bool IsMatch(string strFileName)
        {
            UpdateExpression();
            return rgexExpression.IsMatch(strFileName);
        }

        private void UpdateExpression()
        {
            if (rgexExpression == null)
            {
                string strConvert = strExpression;

                // "*.txt" becomes "^.*[.]txt$": escaping makes every character literal, then the
                // escaped ? and * turn into . and .* again.
                strConvert = Regex.Escape(strConvert).Replace(@"\.", "[.]");
                strConvert = strConvert.Replace(@"\?", ".");
                strConvert = strConvert.Replace(@"\*", ".*");

                strConvert = "^" + strConvert + "$";

                rgexExpression = new Regex(strConvert, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
        }

        private void UpdateWeighting()
        {
            if (nWeighting == 0)
            {
                char[] achWild = strExpression.ToCharArray();
                int nStars = 0;
                int nDots = 0;

                for (int n = 0; n < achWild.Length; n++)
                {
                    if (achWild[n] == '*')
                        nStars++;

                    if (achWild[n] == '.')
                        nDots++;
                }

                // For "*.txt", 1 star and 1 dot in 5 characters give 20 + 2 = 22, or -22 under a
                // rejecting owner; a result of 0 is recomputed on every call.
                nWeighting = (int)(((float)nStars / (float)achWild.Length * 100.0) + ((float)nDots / (float)achWild.Length * 10.0));

                if (!Accept)
                    nWeighting *= -1;
            }
        }

        internal FilterCollection _Owner
        {
            set
            {
                // A new owner clears the weighting, because its sign depends on that owner's
                // accept setting.
                if (fcOwner != value)
                    nWeighting = 0;

                fcOwner = value;
            }

            get
            {
                return fcOwner;
            }
        }

        private void NotifyCollection()
        {
            if (fcOwner != null)
                fcOwner.OnItemChanged(this);
        }
    }
}
