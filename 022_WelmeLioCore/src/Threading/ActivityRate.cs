/*
 * Estimates an events-per-second rate from recent counted samples. AddSample puts the newest
 * sample at the front and trims the oldest once the list exceeds its maximum size. GetRate drops
 * samples older than the decay window, sums the counts of the rest, and divides by the age of the
 * oldest remaining sample in seconds, never less than one. Both methods take the same lock, so
 * they can be called from different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Threading
{
	public class ActivityRate
	{
		// List of samples
		private readonly	object			_objLock									= new object();
		private readonly	List<Sample>	_lstSamples					= new List<Sample>();
		private readonly	int				_intMaxSamples;
		/// <summary>
		/// The window is max samples times the decay rate in seconds; the default of 20 × 0.25
		/// gives 5 seconds.
		/// </summary>
		private readonly	TimeSpan		_tsDecayWindow;

		public ActivityRate()
			: this( 20, 0.25 )
		{ }

		public ActivityRate( int intMaxToStore, double dblDecayRate )
		{
			_intMaxSamples	= intMaxToStore;
			_tsDecayWindow	= TimeSpan.FromSeconds( intMaxToStore * dblDecayRate );
		}

		public void AddSample( int intCount )
		{
			lock ( _objLock )
			{
				// The newest sample goes first, so the oldest is always at the end where trimming
				// removes it.
				_lstSamples.Insert( 0, new Sample( intCount ) );

				while ( _lstSamples.Count > _intMaxSamples )
				{
					_lstSamples.RemoveAt( _lstSamples.Count - 1 );
				}
			}
		}

		public decimal GetRate()
		{
			decimal
				result;

			lock ( _objLock )
			{
				// Nothing to do if we have no data
				if ( _lstSamples.Count == 0 )
				{
					result = 0;
				}
				else
				{
					int
						count		= 0;
					int
						intSample	= 0;
					// Starting at MinValue lets the first kept sample set the oldest age.
					TimeSpan
						age			= TimeSpan.MinValue;
					TimeSpan
						tsAge;
					Sample
						sample;
					decimal
						timeSpan;

					// Walking backwards lets RemoveAt delete expired samples without shifting
					// entries not yet visited.
					for ( intSample = _lstSamples.Count - 1; intSample >= 0; intSample-- )
					{
						sample	= _lstSamples[ intSample ];
						tsAge	= sample.Age;

						// Every new sample makes the pervious samples decay - so we need to ignore any that are outside of our decay window
						if ( tsAge > _tsDecayWindow )
						{
							_lstSamples.RemoveAt( intSample );
							continue;
						}

						if ( tsAge > age )
						{
							age = tsAge;
						}

						count += sample.Count;
					}

					// If every sample expired, age stays at MinValue and the rate is 0.
					if ( age.Ticks > 0 )
					{
						timeSpan	= (decimal)age.Ticks / TimeSpan.TicksPerSecond;
						// The one-second floor keeps very young samples from inflating the rate:
						// 10 events 0.2 s old give 10, not 50. Counts of 3 and 5 with the oldest
						// 2.5 s old give 8 / 2.5 = 3.2.
						timeSpan	= Math.Max( timeSpan, 1.0m );

						result		= ( count / timeSpan );
					}
					else
					{
						result		= 0;
					}
				}
			}


			return result;
		}

		#region Sample struct

		struct Sample
		{
			public DateTime Stamp;
			public int Count;

			public Sample( int intCount )
			{
				Stamp	= DateTime.Now;
				Count	= intCount;
			}

			/// <summary>
			/// Measured against the local clock at each read, so the same sample ages between
			/// calls.
			/// </summary>
			public TimeSpan Age { get { return DateTime.Now - Stamp; } }
		}

		#endregion
	}
}
