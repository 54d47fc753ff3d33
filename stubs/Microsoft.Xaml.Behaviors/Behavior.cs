// Stands in for Microsoft.Xaml.Behaviors.Wpf (NuGet, not served here): Behavior<T> with the members the code calls.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            // Reattaching to the same object throws in this stub, while the library ignores it.
            if (AssociatedObject != null) throw new InvalidOperationException("Behavior is already attached.");
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}
