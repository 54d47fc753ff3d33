/*
 * Combines several schedules so that they act as a single ISchedule. Every member takes the same
 * private lock, including the calls it makes into child schedules, so the list cannot change while
 * it is being walked. The collection counts as runnable when any child is, and its next run is the
 * earliest next run among its runnable children.
 */
namespace WelmeLio.Core.Threading.Model
	{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading;

	public class ScheduleCollection : ISchedule
		{
		private readonly Object m_objLock = new Object();
		private readonly List<ISchedule> m_lstSchedules = new List<ISchedule>();

		/// <summary>
		/// Protected internal, so only derived types or code in the same assembly can create one.
		/// </summary>
		protected internal ScheduleCollection()
			{ }

		public Int32 Count
			{
			get
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(m_objLock, ref bLocked);
					return m_lstSchedules.Count;
					}
				finally
					{
					if (bLocked)
						{
						Monitor.Exit(m_objLock);
						}
					}
				}
			}

		public void Add(ISchedule jfNew)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				m_lstSchedules.Add(jfNew);
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		/// <summary>
		/// Removes the first equal entry only; removing an absent schedule does nothing.
		/// </summary>
		public void Remove(ISchedule jfRemove)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				m_lstSchedules.Remove(jfRemove);
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		public void Clear()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				m_lstSchedules.Clear();
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		/// <summary>
		/// An empty collection, or one whose children are all not runnable, returns false.
		/// </summary>
		public Boolean IsRunable()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);

				ISchedule jfChild;
				for (Int32 intIndex = 0; intIndex < m_lstSchedules.Count; intIndex++)
					{
					jfChild = m_lstSchedules[intIndex];
					if (jfChild.IsRunable())
						{ return true; }
					}
				return false;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		/// <summary>
		/// Disabled children are skipped. E.g. runnable children at 5000 and 12000 ms with a
		/// disabled one at 300 ms give 5000; with no runnable child the result stays
		/// Int32.MaxValue.
		/// </summary>
		public Int32 TimeUntilNextRun(DateTime dtAnchor)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);

				Int32 intResult = Int32.MaxValue;
				ISchedule jfChild;
				for (Int32 intIndex = 0; intIndex < m_lstSchedules.Count; intIndex++)
					{
					jfChild = m_lstSchedules[intIndex];
					if (jfChild.IsRunable())
						{ intResult = Math.Min(intResult, jfChild.TimeUntilNextRun(dtAnchor)); }
					}
				return intResult;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		/// <summary>
		/// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the list.
		/// </summary>
		public ISchedule this[Int32 intIndex]
			{
			get
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(m_objLock, ref bLocked);
					return m_lstSchedules[intIndex];
					}
				finally
					{
					if (bLocked)
						{
						Monitor.Exit(m_objLock);
						}
					}
				}
			}

		public override string ToString()
			{
			return ToString(0);
			}

		public string ToString(Int32 intIndent)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);

				StringBuilder sbResult = new StringBuilder();
				foreach (ISchedule jfChild in m_lstSchedules)
					{
					sbResult.Append(jfChild.ToString());
					}
				return sbResult.ToString();
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		}
	}
