using System;
using System.Collections.Generic;
using DataCompare.WPFGUI.WindowView.Options.Interface;
using WelmeLio.Core.Architecture.Settings;

namespace DataCompare.WPFGUI.WindowView.Options.Common
{
    /// <summary>
    /// Holds edits to a settings branch until Save writes them; Clear drops them. Reads see the
    /// pending value first.
    /// </summary>
    public class OptionCacheSetting : IOptionCache
    {
        private readonly Setting _setting;
        private readonly Dictionary<string, object> _pending = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public OptionCacheSetting(Setting setting)
        {
            _setting = setting;
        }

        public int ChangeCount => _pending.Count;

        public T GetValue<T>(string strPath, T objDefault)
        {
            if (_pending.TryGetValue(strPath, out object value) && value is T typed)
                return typed;

            return _setting.GetValue(strPath, objDefault);
        }

        public T GetValue<T>(string strPath, Func<T> funcDefault)
        {
            if (_pending.TryGetValue(strPath, out object value) && value is T typed)
                return typed;

            Setting found = _setting.GotoPath(strPath);
            return found != null && found.HasValue() ? _setting.GetValue<T>(strPath) : funcDefault();
        }

        /// <summary>
        /// True when the value differs from the one read before, or when nothing is stored yet (the
        /// page's own default was shown).
        /// </summary>
        public bool SetValue<T>(string strPath, T tValue)
        {
            Setting found = _setting.GotoPath(strPath);
            if ((_pending.ContainsKey(strPath) || (found != null && found.HasValue())) && Equals(GetValue(strPath, default(T)), tValue))
                return false;

            _pending[strPath] = tValue;
            return true;
        }

        public T GetValueDirect<T>(string strPath, T objDefault)
        {
            return _setting.GetValue(strPath, objDefault);
        }

        public void Save()
        {
            foreach (KeyValuePair<string, object> pending in _pending)
                _setting.SetValue(pending.Key, pending.Value);

            _pending.Clear();
        }

        public void Clear()
        {
            _pending.Clear();
        }
    }
}
