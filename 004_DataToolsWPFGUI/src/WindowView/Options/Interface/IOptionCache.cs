/*
 * Option cache with a change count that gets and sets values by path string, falling back to a
 * default value or a default function, and can save or clear.
 */
using System;

namespace DataTools.WPFGUI.WindowView.Options.Interface
{
  public interface IOptionCache
  {
    Int32 ChangeCount { get; }
    T GetValue<T>(String strPath, T objDefault);
    T GetValue<T>(String strPath, Func<T> funcDefault);
    Boolean SetValue<T>(String strPath, T tValue);
    T GetValueDirect<T>(String strPath, T objDefault);
    void Save();
    void Clear();
  }
}
