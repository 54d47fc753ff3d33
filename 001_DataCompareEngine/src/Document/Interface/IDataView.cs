using System;
using System.ComponentModel;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using DataCompare.Engine.Document.Constant;

namespace DataCompare.Engine.Document.Interface
{

    /// <summary>
    /// A view of a document that raises property-change notifications for bound UI.
    /// </summary>
    public interface IDataView : INotifyPropertyChanged
    {

        /// <summary>
        /// The unique Id of the view.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// The document that contains the view.
        /// </summary>
        DataDocument Document { get; }

        /// <summary>
        /// Is the data view able to be closed.
        /// </summary>
        bool CanClose { get; }

        /// <summary>
        /// The type name of the data view.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// The name of the data view.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The description of the data view.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The <see cref="DataCompare.Engine.Document.Constant.DataViewType"/> data view.
        /// </summary>
        DataViewType ViewType { get; }


        /// <summary>
        /// The underlying table view that holds the data shown.
        /// </summary>
        View DataView { get; }

        /// <summary>
        /// Recomputes the view state and raises change notifications.
        /// </summary>
        void UpdateState();

    }

}
