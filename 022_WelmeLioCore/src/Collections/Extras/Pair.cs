using System;

namespace WelmeLio.Core.Collections.Extras
{
	/// <summary>
	/// Immutable pair with value equality over both members.
	/// </summary>
	public class Pair<TFirst, TSecond>
	{
		readonly TFirst  _tFirst;
		readonly TSecond _tSecond;

		public Pair(TFirst first, TSecond second)
		{
			this._tFirst = first;
			
			this._tSecond = second;
		}

		public TFirst First
		{
			get{ return this._tFirst; }
		}

		public TSecond Second
		{
			get{ return this._tSecond; }
		}
		
		public override bool Equals(object obj)
		{
			//Fail if the other object is a null reference
			if (obj == null)
			{ return false; }

			//Short circuit when it is this object
			if (obj == this)
			{ return true; }

			//Fail if object is not a generic pair
			Pair<TFirst, TSecond> pMatch = obj as Pair<TFirst, TSecond>;
			if (pMatch == null)
			{ return false; }

			// Each member matches when both are null or the first one's Equals accepts the other.
			if (this.First == null && pMatch.First == null ||
			    this.First !=  null && this.First.Equals(pMatch.First))
			{
				if (this.Second == null && pMatch.Second == null ||
				    this.Second !=  null && this.Second.Equals(pMatch.Second))
				{
					return true;
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			// XOR makes swapped values hash the same, e.g. (1,2) and (2,1) collide, though Equals
			// still tells them apart.
			return (First == null ? 0 : First.GetHashCode()) ^ (Second == null ? 0 : Second.GetHashCode());
		}
	}
}
