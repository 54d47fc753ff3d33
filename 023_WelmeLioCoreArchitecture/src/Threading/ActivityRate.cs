/*
 * Measures how many items per second have been reported recently, from timestamped counts kept
 * newest-first in a bounded linked list. AddSample only caps the number of samples, while GetRate
 * also drops samples older than the decay window before computing the rate. Both methods take the
 * same lock.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Threading
{
    public class ActivityRate
    {
        // Ctor...
        public ActivityRate() : this( 20, 0.25 )
        {
        }
        public ActivityRate(int intMaxToStore, double dblDecayRate)
        {
            _intMaxSamples = intMaxToStore;
            // The window in seconds is the sample capacity times the decay rate. With the
            // defaults, 20 × 0.25 gives a 5-second window.
            _tsDecayWindow = TimeSpan.FromSeconds( intMaxToStore * dblDecayRate );
        }

        // Public
        public void AddSample( int intCount )
        {
            lock( _syncLock )
            {
                _lstSamples.AddFirst( new Sample( intCount ) );

                // Because samples are added at the front, trimming from the back discards the
                // oldest ones first.
                while( _lstSamples.Count > _intMaxSamples )
                    _lstSamples.RemoveLast();
            }
        }

        public decimal GetRate()
        {
            lock( _syncLock )
            {
                if( _lstSamples.Count == 0 )
                    return Decimal.Zero;

                int         intTotal = 0;
                TimeSpan    tsSpan;
                // Starting at MinValue means that if every sample is pruned, the Ticks test below
                // fails and zero is returned.
                TimeSpan    tsSlowest = TimeSpan.MinValue;
                LinkedListNode<Sample>  nObj = _lstSamples.First;

                while( nObj != null )
                {
                    tsSpan = nObj.Value.Age;

                    // Expired samples are unlinked while walking, so pruning happens lazily here
                    // and not in AddSample.
                    if( tsSpan > _tsDecayWindow )
                    {
                        LinkedListNode<Sample>  nNext = nObj.Next;

                        _lstSamples.Remove( nObj );
                        nObj = nNext;
                    }
                    else
                    {
                        if( tsSpan > tsSlowest )
                            tsSlowest = tsSpan;

                        intTotal += nObj.Value.Count;
                        nObj = nObj.Next;
                    }
                }

                if( tsSlowest.Ticks > 0 )
                {
                    // Divides the age of the oldest surviving sample by 10,000,000 ticks per
                    // second.
                    decimal     decSeconds = (tsSlowest.Ticks / 1E7M); // Convert to seconds
                    decSeconds = Math.Max( decSeconds, 0.1M );  // At least a tenth of a second...

                    // Example: counts 3 and 5 with the oldest sample 2 s old give 8 / 2 = 4 per
                    // second. If the oldest is only 0.02 s old, the 0.1 s floor gives 8 / 0.1 = 80
                    // per second.
                    return intTotal / decSeconds;
                }

                return Decimal.Zero;
            }
        }

        // Internal
        private readonly object                         _syncLock = new object();
        private readonly LinkedList<Sample>				_lstSamples = new LinkedList<Sample>();
        private readonly int							_intMaxSamples;
        private readonly TimeSpan						_tsDecayWindow;

        private struct Sample
        {
            public readonly DateTime	Stamp;
            public readonly int			Count;

            public Sample( int intCount )
            {
                // Ages are measured against local DateTime.Now.
                this.Stamp = DateTime.Now;
                this.Count = intCount;
            }
            public TimeSpan	Age
            {
                get
                {
                    return DateTime.Now - this.Stamp;
                }
            }
        }
    }
}
