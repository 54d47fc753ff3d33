using System.Collections.Generic;

namespace WelmeLio.Core.UnitOfMeasure
{
    /// <summary>
    /// Provides base implementation of IUnitFactory.
    /// </summary>
    /// <type param="TValue">Value held by the propoerty.</type>
    /// <type param="TUnit">Unit concept being dealt with.</type>
    public abstract class UnitFactoryBase<TValue, TUnit> : IUnitFactory<TValue, TUnit>
        where TUnit : IUnit<TValue>
    {
        /// <summary>
        /// List of created units.
        /// </summary>
        protected IList<TUnit> createdUnits = new List<TUnit>();

        /// <summary>
        /// Create a unit.
        /// </summary>
        /// <typeparam name="T">Specific unit to create.</typeparam>
        /// <returns>An instance of T or null.</returns>
        public T Create<T>() where T : TUnit, new()
        {
            // Returns one cached instance per concrete unit type T, so every caller of Create<T>
            // on this factory shares the same object.
            T retUnit;

            // Prebuilt class, use that.
            foreach (TUnit unit in createdUnits)
            {
                // Uses an "is" test, so a cached subclass of T also satisfies a request for T and
                // is returned in its place.
                if (unit is T)
                {
                    retUnit = (T)unit;
                    return retUnit;
                }
            }

            // Couldn't find it, add a new one.
            retUnit = new T();
            // The list is not locked, so concurrent first calls can each add their own instance of
            // T.
            createdUnits.Add(retUnit);

            return retUnit;
        }
    }
}
