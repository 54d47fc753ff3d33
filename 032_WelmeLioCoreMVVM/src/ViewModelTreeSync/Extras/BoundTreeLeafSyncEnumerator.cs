/*
 * Walks every descendant of a start node in depth-first pre-order without recursion, and never
 * yields the start node itself. Two parallel stacks hold the parents above the current level and
 * the child index reached at each of them. _leafParent and _intIndex mark the next child to visit
 * at the current level. Reset returns to the start node with empty stacks.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Extras;
using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Extras
{
    public class BoundTreeLeafSyncEnumerator<TID, TModel> : IEnumerator<BoundTreeLeafSync<TID, TModel>>  where TModel : ITreeItem<TID>
    {
        private readonly BoundTreeLeafSync<TID, TModel> _nodeRoot;
        private readonly Stack<BoundTreeLeafSync<TID, TModel>> _stkParents = new Stack<BoundTreeLeafSync<TID, TModel>>();
        private readonly Stack<int> _stkPosition = new Stack<int>();
        /// <summary>
        /// Index of the next child of _leafParent to visit.
        /// </summary>
        private int _intIndex;
        private BoundTreeLeafSync<TID, TModel> _leafParent;
        private BoundTreeLeafSync<TID, TModel> _leafCurrent ;
        private BoundTreeLeafSync<TID, TModel> _itemCurrent;

        public BoundTreeLeafSyncEnumerator(BoundTreeLeafSync<TID, TModel> nodeRoot)
        {
            _nodeRoot = nodeRoot;
            _leafParent = _nodeRoot;
        }

        public void Dispose()
        {
            
        }

        public BoundTreeLeafSync<TID, TModel> SourceNode => _nodeRoot;
        public BoundTreeLeafSync<TID, TModel> Current => _itemCurrent;
        object System.Collections.IEnumerator.Current => _itemCurrent;

        /// <summary>
        /// For a start node with children A (which has children A1 and A2) and B, successive calls
        /// yield A, A1, A2 and B, then return false. After A the walk pushes the start node with
        /// index 0 and descends; once A's two children are done it pops and resumes at 0+1, which
        /// is B.
        /// </summary>
        public bool MoveNext()
        {
            _itemCurrent = null;

            while(_leafParent != null)
            {
                if(_intIndex < _leafParent.Children.Count)
                {
                    _leafCurrent = _leafParent.Children[_intIndex];
                    _itemCurrent = _leafCurrent;
                    int y = _leafCurrent.Children.Count;
                    if (y > 0)
                    {
                        _stkParents.Push(_leafParent);
                        _stkPosition.Push(_intIndex);
                        _leafParent = _leafCurrent;
                        // Set to -1 so the increment below starts the next visit at the first
                        // child of the new parent.
                        _intIndex  = -1;
                    }
                    _intIndex++;
                    break;
                }
                else
                {
                    if(_stkParents.Count > 0)
                    {
                        _leafParent = _stkParents.Pop();
                        _intIndex = _stkPosition.Pop() + 1;
                    }
                    else
                    {
                        // With _leafParent null, later calls return false until Reset.
                        _leafParent = null;
                        _intIndex = 0;
                    }
                }
            }

            // Current is null before the first call and after the walk ends.
            return _itemCurrent != null;
        }

        public void Reset()
        {
            _intIndex = 0;
            _leafParent = _nodeRoot;
            _itemCurrent = null;
            _stkParents.Clear();
            _stkPosition.Clear();
        }
    }
}
