/*
 * A typed descriptor for one kind of data that can be attached to identifiable objects in a
 * FactStore. It carries an ID, a name and a default of type T. Its indexer reads and writes the
 * value for one object through the store it holds, and a read of a missing value gives the
 * default.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched
{
    using System;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;

    public class Fact<T> : IFact
    {
        // ====================================================================================================
        private FactStore               _factStore;

        private readonly UInt32         _uintID;
        private readonly String         _strName;
        /// <summary>
        /// Returned for objects with no stored value. The three-argument constructor leaves it at
        /// default(T), for example 0 for int or null for a reference type.
        /// </summary>
        private readonly T              _tDefault;

        // ====================================================================================================
        internal Fact(FactStore factStore,
                      UInt32    uintId,
                      String    strName)
        {
            _factStore = factStore;

            _uintID = uintId;
            _strName = strName;

            _tDefault = default(T);
        }

        // ----------------------------------------------------------------------------------------------------
        internal Fact(FactStore factStore,
                      UInt32    uintId,
                      String    strName,
                      T         tDefault)
        {
            _factStore = factStore;

            _uintID = uintId;
            _strName = strName;

            _tDefault = tDefault;
        }

        // ====================================================================================================
        #region ACCESSORS

        // ----------------------------------------------------------------------------------------------------
        public FactStore FactStore
        {
            get
            {
                return (_factStore);
            }
            set
            {
                _factStore = value;
            }
        }

        public UInt32 ID
        {
            get
            {
                return (_uintID);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public String Name
        {
            get
            {
                return (_strName);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public Type TypeData
        {
            get
            {
                return (typeof(T));
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public T Default
        {
            get
            {
                return (_tDefault);
            }
        }

        /// <summary>
        /// The untyped view boxes T for value types, and the non-generic FactStore.GetValue returns
        /// it on a miss.
        /// </summary>
        object IFact.Default
        {
            get
            {
                return (_tDefault);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public T this[IIdentifiable idObject]
        {
            get
            {
                // Goes through _factStore, the same reference the store's ownership check
                // compares, so this path always passes that check.
                return (_factStore.GetValue(idObject, this));
            }
            set
            {
                // Storage is keyed by idObject.ID, so two objects that report the same ID share
                // their values.
                _factStore.SetValue(idObject, this, value);
            }
        }

        // ====================================================================================================
        #endregion
    }
}
