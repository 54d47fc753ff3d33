/*
 * Defines the handler signature and argument for a tree root's CurrentNodeChanged and
 * NodeCheckChanged events, where the root passes itself and the affected node.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.MVVM.Events
    {
    public delegate void NodeChangeEventDelegate<TModel>(TreeItemModelRoot<TModel> sender, NodeChangeEventEventArgs<TModel> args)
        where TModel : ITreeNode<TModel>;

    /// <summary>
    /// Argument to pass on change event in tree presentation.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public class NodeChangeEventEventArgs<TModel> where TModel : ITreeNode<TModel>
        {
        readonly TreeItemModel<TModel> _tItem;
        public NodeChangeEventEventArgs(TreeItemModel<TModel> tItem)
            {
            _tItem = tItem;
            }
        /// <summary>
        /// Null after the selection is cleared, because SetSelectedItem(null) reports the new node.
        /// </summary>
        public TreeItemModel<TModel> Item => _tItem;
        }
    }
