using System.ComponentModel;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.List.Record.Interface;

/// <summary>
/// Item held in a list item collection: identified by ID and reporting its property changes
/// </summary>
/// <typeparam name="TID">Type used as a supporting identifier</typeparam>
public interface IListItem<TID> : IIdenifiable<TID>, INotifyPropertyChanged
{
}
