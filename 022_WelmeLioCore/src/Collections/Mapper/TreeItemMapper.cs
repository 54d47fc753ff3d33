/*
 * Copies a named tree into a new tree of another item type, keeping the root name, every leaf name
 * and the tree's shape. Each stored item is converted with the caller's function. MapTo builds the
 * new root, then AddChildren walks the source depth-first, recursing into any leaf that has
 * children.
 */
using System;

using WelmeLio.Core.Collections.TreeNamed;


namespace WelmeLio.Core.Collections.Mapper
{
   public static class TreeItemMapper
   {
      public static TreeRoot<TDest> MapTo<TSource, TDest>(TreeRoot<TSource> rootSource, Func<TSource, TDest> funcMap)
      {
         var rootDest = new TreeRoot<TDest>(rootSource.Name);

         if (rootSource.ChildCount > 0)
            AddChildren(rootSource, rootDest, funcMap);

         return (rootDest);
      }

      private static void AddChildren<TSource, TDest>(TreeLeaf<TSource> leafSource, TreeLeaf<TDest> leafDest, Func<TSource, TDest> funcMap)
      {
         foreach (var leafChild in leafSource.Children)
         {
            TreeLeaf<TDest> leafDestChild;

            leafDestChild = leafDest.Children.Add(leafChild.Name);
            // Leaves without an item get none, so funcMap is never called with a default value,
            // and the destination root maps only converted items.
            if (leafChild.HasItem)
               leafDestChild.Item = funcMap(leafChild.Item);

            if (leafChild.ChildCount > 0)
               AddChildren(leafChild, leafDestChild, funcMap);
         }
      }
   }
}
