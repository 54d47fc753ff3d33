/*
 * Records when some activity last happened and how many times it has been marked, keeping both
 * values under one lock. Mark advances the timestamp and the version together, so a reader that
 * sees a higher Version knows progress occurred even if two stamps look the same.
 */
using System;

namespace WelmeLio.Core.Architecture.Threading
{
    public class ActivityTrack
    {
        // Public
        public DateTime	Stamp
        {
            get
            {
                lock( _syncLock )
                    return _dtStamp;
            }
        }
        public TimeSpan	Age
        {
            get
            {
                lock( _syncLock )
                    return DateTime.Now - _dtStamp;
            }
        }
        public int		Version
        {
            get
            {
                lock( _syncLock )
                    return _intVersion;
            }
        }
        internal void	Mark()
        {
            lock( _syncLock )
            {
                _dtStamp = DateTime.Now;
                _intVersion++;
            }
        }

        // Private
        private readonly object         _syncLock = new object();
        /// <summary>
        /// Before the first Mark, the stamp is the construction time and Version is 0.
        /// </summary>
        private DateTime				_dtStamp = DateTime.Now;
        private int						_intVersion = 0;
    }
}
