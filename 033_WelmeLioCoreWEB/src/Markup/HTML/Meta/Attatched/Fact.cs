/*
 * Describes one typed, named piece of data that can be attached to identifiable objects. The
 * values live in the FactStore the fact points to, and the indexer and accessors forward there.
 * The ID assigned by FactCollection keys the stored values, and Default is what reads return when
 * nothing was set.
 */
using System;

using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched
{
    public class Fact<T> : IFact
    {
        private FactStore _factStore;
        private readonly uint _uintID;
        private readonly string _strName;
        private readonly T _tDefault;

        /// <summary>
        /// Without an explicit default, reads of unset values return default(T), e.g. 0 for
        /// Fact&lt;int&gt;, so a counter can be incremented through the indexer straight away.
        /// </summary>
        internal Fact(FactStore factStore, uint uintId, string strName)
        {
            _factStore = factStore;
            _uintID = uintId;
            _strName = strName;
            _tDefault = default(T);
        }

        internal Fact(FactStore factStore, uint uintId, string strName, T tDefault)
        {
            _factStore = factStore;
            _uintID = uintId;
            _strName = strName;
            _tDefault = tDefault;
        }

        #region IFact implementation

        public FactStore FactStore
        {
            get { return _factStore; }
            set { _factStore = value; }
        }

        public uint ID
        {
            get { return _uintID; }
        }

        public string Name
        {
            get { return _strName; }
        }

        public Type TypeData
        {
            get { return typeof(T); }
        }

        public T Default
        {
            get { return _tDefault; }
        }

        object IFact.Default
        {
            get { return _tDefault; }
        }

        public T this[IIdentifiable idObject]
        {
            get { return _factStore.GetValue<T>(idObject, this); }
            set { _factStore.SetValue(idObject, this, value); }
        }

        /// <summary>
        /// The stored value is returned only when it is a TRet; any other value, including null,
        /// yields default(TRet).
        /// </summary>
        public TRet GetValue<TRet>(IIdentifiable idObject)
        {
            object val =  _factStore.GetValue<T>(idObject, this);
            if (val is TRet)
                return (TRet)val;

            return default(TRet);
        }

        public void SetValue<TVal>(IIdentifiable idObject, TVal value)
        {
            _factStore.SetValue(idObject, this, value);
        }
        #endregion
    }
}
