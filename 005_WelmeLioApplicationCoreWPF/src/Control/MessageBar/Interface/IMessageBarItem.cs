using System;

namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface
{
    /// <summary>
    /// An item shown in a message bar; the bar that holds it disposes it when it is closed.
    /// </summary>
    public interface IMessageBarItem : IDisposable
    {
    }
}
