/*
 * Reads and writes settings by path with a typed default, given either as a value or as a factory,
 * counts changes, and supports saving and clearing.
 */
using System;

namespace DataCompare.WPFGUI.WindowView.Options.Interface
{
    /// <summary>
    /// used to interact with option storage
    /// </summary>
    public interface IOptionCache
    {
        int ChangeCount { get; }

        T GetValue<T>(string strPath, T objDefault);
        T GetValue<T>(string strPath, Func<T> funcDefault);
        bool SetValue<T>(string strPath, T tValue);

        T GetValueDirect<T>(string strPath, T objDefault);

        void Save();
        void Clear();
    }
}
