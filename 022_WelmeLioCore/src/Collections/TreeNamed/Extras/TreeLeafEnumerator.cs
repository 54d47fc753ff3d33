/*
 * Walks every descendant of a starting leaf in depth-first pre-order without recursion, yielding
 * each leaf before its children. The starting leaf itself is never yielded. Two parallel stacks
 * record the parent and the child position to return to after a subtree is finished, and Reset
 * rewinds to the starting leaf.
 */
using System;
using System.Collections.Generic;


namespace WelmeLio.Core.Collections.TreeNamed.Extras
{
   public class TreeLeafEnumerator<TItem> : IEnumerator<TreeLeaf<TItem>>
   {
      private readonly TreeLeaf<TItem> _nodeRoot;
      private readonly Stack<TreeLeaf<TItem>> _stkParents = new Stack<TreeLeaf<TItem>>();
      private readonly Stack<int> _stkPosition = new Stack<int>();
      private int _intIndex;
      private TreeLeaf<TItem> _leafParent;
      private TreeLeaf<TItem> _leafCurrent;
      private TreeLeaf<TItem> _itemCurrent;

      public TreeLeafEnumerator(TreeLeaf<TItem> nodeRoot)
      {
         _nodeRoot = nodeRoot;
         _leafParent = _nodeRoot;
      }

      public void Dispose()
      {}

      public TreeLeaf<TItem> SourceNode
      {
         get { return (_nodeRoot); }
      }

      public TreeLeaf<TItem> Current
      {
         get { return (_itemCurrent); }
      }

      object System.Collections.IEnumerator.Current
      {
         get { return (_itemCurrent); }
      }

      public bool MoveNext()
      {
         _itemCurrent = null;

         while (_leafParent != null)
         {
            if (_intIndex < _leafParent.Children.Count)
            {
               _leafCurrent = _leafParent.Children[_intIndex];
               _itemCurrent = _leafCurrent;
               // A leaf with children becomes the new parent at position -1, which the increment
               // below turns into 0, so its first child is visited next.
               if (_leafCurrent.Children.Count > 0)
               {
                  _stkParents.Push(_leafParent);
                  _stkPosition.Push(_intIndex);
                  _leafParent = _leafCurrent;
                  _intIndex = -1;
               }

               _intIndex++;
               break;
            }

            // When a parent's children are used up, the walk resumes at the sibling after the one
            // it descended from. With nothing left on the stack, the walk ends and later calls
            // return false.
            if (_stkParents.Count > 0)
            {
               _leafParent = _stkParents.Pop();
               _intIndex = (_stkPosition.Pop() + 1);
            }
            else
            {
               _leafParent = null;
               _intIndex = 0;
            }
         }

         return (_itemCurrent != null);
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
