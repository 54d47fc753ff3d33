using System;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModelList.Interface;

namespace WelmeLio.Core.MVVM.Extensions {
    public static class ItemCollectionExtensions {
        /// <summary>
        /// Does this collection contain an 
        /// index?
        /// </summary>
        public static bool IndexInRange(this IBoundItemCollection collection, int index) {
            if (collection == null) { return false; }

            // A null collection counts as out of range for every index.
            return index >= 0 && index < collection.Count;
        }

        /// <summary>
        /// trims the index from within the 
        /// bounds of a collection.
        /// </summary>
        public static int TrimIndex(this IBoundItemCollection collection, int index) {
            if (collection == null) { return -1; }

            index = Math.Max(0, index);
            // Clamps to the range 0 to Count-1. With Count 3, an index of 7 gives 2 and -4 gives
            // 0. An empty collection gives -1, as a null one does, so check for -1 before
            // indexing.
            index = Math.Min(collection.Count - 1, index);

            return index;
        }
    }
}
