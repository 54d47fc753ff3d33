/*
 * Records when some activity last happened and how many times it has been marked. Mark updates the
 * timestamp and increments the version under one lock, and each getter takes the same lock. The
 * stamp starts at construction time and the version starts at zero.
 */
using System;

namespace WelmeLio.Core.Threading
{
	public class ActivityTrack
	{
		private readonly object		_objLock					= new object();

		private DateTime			_dtStamp					= DateTime.Now;
		private int					_intVersion;
		
		public DateTime Stamp
		{
			get
			{
				DateTime
					dtReturn;

				lock ( _objLock )
				{
					dtReturn = _dtStamp;
				}

				return dtReturn;
			}
		}

		public TimeSpan Age
		{
			get
			{
				TimeSpan
					dtReturn;

				lock ( _objLock )
				{
					// Computed against the current time at each read.
					dtReturn = System.DateTime.Now - _dtStamp;
				}

				return dtReturn;
			}
		}

		public int Version
		{
			get
			{
				int
					intReturn;

				lock ( _objLock )
				{
					intReturn = _intVersion;
				}

				return intReturn;
			}
		}

		internal void Mark()
		{
			lock ( _objLock )
			{
				_dtStamp = DateTime.Now;
				_intVersion++;
			}
		}
	}
}
