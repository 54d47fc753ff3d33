/*
 * Base class that holds one COM reference and releases it either through Dispose or from the
 * finalizer. Wrappers made through Wrap are kept as children, so disposing a parent disposes every
 * child first and then releases its own object with FinalReleaseComObject, ignoring any error that
 * the release throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Shared;

public abstract class ComObject : IDisposable {
    private object _comObject;
    private bool _disposed;
    private readonly List<ComObject> _children = [];

    protected ComObject(object com) {
        this._comObject = com ?? throw new ArgumentNullException(nameof(com));
    }

    ~ComObject() {
        this.Dispose(false);
    }

    public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
        // Calls after the first one return here and do nothing.
        if (this._disposed) {
            return;
        }

        // dispose managed children first
        foreach (var child in this._children) {
            child.Dispose();
        }

        this._children.Clear();

        // release the COM object
        if (this._comObject is not null) {
            try {
                Marshal.FinalReleaseComObject(this._comObject);
            }
            catch {
            }

            this._comObject = null;
        }

        this._disposed = true;
    }

    protected object CObject => this._comObject;

    protected dynamic Binder => _comObject;

    protected T? Wrap<T>(object comObj) where T : ComObject {
        if (comObj is null) {
            return default;
        }

        // T needs a constructor that takes one object argument, and a null input returns null
        // without registering a child.
        var wrapper = (T?)Activator.CreateInstance(typeof(T), comObj);
        this._children.Add(wrapper!);
        return wrapper;
    }
}
