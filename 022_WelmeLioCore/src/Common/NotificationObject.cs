/*
 * Base class that raises PropertyChanged when a setter stores a different value. Each SetAndNotify
 * variant compares values with object.Equals, and only on a change assigns the field, raises the
 * event and returns true. An equal value returns false and runs no callbacks. The variants differ
 * in what runs around the assignment: a changing callback with the old value, a changed callback
 * with the new value after the event, or disposal of the old value.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Common
{
    public class NotificationObject : INotifyPropertyChanged
    {
        // the property changed event

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name when it is omitted.
        /// </summary>
        protected virtual bool SetAndNotify<T>(ref T field, T tNewValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, tNewValue))
            {
                field = tNewValue;
                RaisePropertyChanged(propertyName);
                return true;
            }

            return false;
        }


        protected virtual bool SetAndNotifyChanging<T>(ref T field, T tNewValue, string propertyName, Action<string, object> actionChanging)
        {
            if (!Equals(field, tNewValue))
            {
                // Runs before the field is overwritten, so the callback sees the old value.
                actionChanging.Invoke(propertyName, field);
                field = tNewValue;
                RaisePropertyChanged(propertyName);
                return true;
            }
            return false;
        }


        protected virtual bool SetAndNotifyChanging<T>(ref T field, T tNewValue, string propertyName, Action<string, object> actionChanging, Action<string, object> actionChanged)
        {
            if (!Equals(field, tNewValue))
            {
                actionChanging.Invoke(propertyName, field);
                field = tNewValue;
                RaisePropertyChanged(propertyName);
                actionChanged.Invoke(propertyName, field);
                return true;
            }
            return false;
        }


        protected virtual bool SetAndNotifyChanged<T>(ref T field, T tNewValue, string propertyName, Action<string, object> actionChanged)
        {
            if (!Equals(field, tNewValue))
            {
                field = tNewValue;
                RaisePropertyChanged(propertyName);
                actionChanged.Invoke(propertyName, field);
                return true;
            }
            return false;
        }


        protected virtual bool SetAndNotifyDispose<T>(ref T field, T tNewValue, string propertyName)
        {
            if (!Equals(field, tNewValue))
            {
                // The old value is disposed before it is replaced; an old value that is not
                // disposable is just overwritten.
                var dispField = field as IDisposable;
                dispField?.Dispose();
                field = tNewValue;
                RaisePropertyChanged(propertyName);
                return true;
            }
            return false;
        }


        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
