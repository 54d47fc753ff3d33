/*
 * Keeps one disposable value and owns it. Assigning a different value through Resource disposes
 * the old one first, and Dispose or Close disposes it and resets the slot to default.
 */
using System;

namespace WelmeLio.Core.Rendering
{
    public class ResourceHolder<T> : IDisposable
        where T : IDisposable
    {
        #region Data Model
        T _tHeld = default(T);
        #endregion

        #region Action
        public void Dispose()
        {
            if (!Object.Equals(_tHeld, default(T)))
            {   //Kill the old resource
                _tHeld.Dispose();
                _tHeld = default(T);
            }
        }
        public void Close()
        {
            this.Dispose();
        }
        #endregion

        #region Model
        public T Resource
        {
            get
            {
                return _tHeld;
            }
            set
            {
                // Reassigning the instance already held does nothing, so that instance is not
                // disposed out from under the caller.
                if (!Object.Equals(_tHeld, value))
                {   //Kill existing resource, switch a new one in
                    Dispose();
                    _tHeld = value;
                }
            }
        }
        public static implicit operator T (ResourceHolder<T> rhCast)
        { return rhCast.Resource; }
        #endregion
    }
}
