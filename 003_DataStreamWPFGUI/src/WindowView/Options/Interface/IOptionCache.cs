using System;
using System.Linq;

namespace DataStream.WPFGUI.WindowView.Options.Interface
{
    /// <summary>
    /// Cached settings store.
    /// </summary>
    public interface IOptionCache
    {
        /// <summary>
        /// Goes up when values change, so readers can tell when the cache is stale.
        /// </summary>
        int ChangeCount { get; }


        /// <summary>
        /// Get a settings value, returns default when not found and stores the
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strPath"></param>
        /// <param name="objDefault"></param>
        /// <returns></returns>
        T GetValue<T>(string strPath, T objDefault);

        /// <summary>
        /// The factory lets a costly default be built only when it is needed.
        /// </summary>
        T GetValue<T>(string strPath, Func<T> funcDefault);

        /// <summary>
        /// Returns a bool, presumably whether the value was stored or changed.
        /// </summary>
        bool SetValue<T>(string strPath, T tValue);


        //---------------------


        /// <summary>
        /// Get a value directly from the contained settings
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strPath"></param>
        /// <param name="objDefault"></param>
        /// <returns></returns>
        T GetValueDirect<T>(string strPath, T objDefault);

        //------------------


        void Save();

        /// <summary>
        /// Empties the cache.
        /// </summary>
        void Clear();
    }
}
