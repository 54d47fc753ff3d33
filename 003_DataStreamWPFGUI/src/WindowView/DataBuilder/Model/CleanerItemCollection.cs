/*
 * Holds the cleaner items of one builder container. It sets itself as owner when an item is added,
 * and it disposes items when they are removed or when the list is cleared. ChangeCount counts
 * target-flag changes reported by the items until ResetChanged sets it back to zero. CheckTarget
 * chooses the target among the editing items by reference ID and falls back to the first editing
 * item. HasAnyCleanerChanged asks every item whether its cleaner has changed and resets their
 * snapshots.
 */
using DataApp.Shared.WPFGUI.Model;
using DataStream.WPFGUI.WindowView.DataBuilder.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using System;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Model
{
    public class CleanerItemCollection : BoundCollection<CleanerItem>
    {
        private readonly IBuilderContainer _rowNavigate;

        public CleanerItemCollection(IBuilderContainer rowNavigate)
        {
            _rowNavigate = rowNavigate;
        }

        public IBuilderContainer Parent => _rowNavigate;

        public void ResetChanged()
        {
            ChangeCount = 0;
        }

        internal bool HasChanged()
        {
            return ChangeCount > 0;
        }

        internal bool HasAnyCleanerChanged()
        {
            var b = false;

            // The loop has no early exit, so every item's snapshot moves to the current count even
            // after a change has been found.
            for (var i = 0; i < Count; i++)
                if (this[i].HasVersionChanged(true))
                    b = true;

            return b;
        }

        /// <summary>
        /// Example: A is editing, B is not, and C is editing with the matching ID. C becomes
        /// target, its owner clears A, and the method returns true. With no match, A, the first
        /// editing item, becomes target and the result is false.
        /// </summary>
        internal bool CheckTarget(Guid cleanerRefID)
        {
            var b = false;
            CleanerItem item;
            CleanerItem itemFirst = null;

            for (var i = 0; i < Count; i++)
            {
                item = this[i];
                if (item.IsEditing)
                {
                    if (itemFirst == null)
                        itemFirst = item;

                    if (item.Reference.ID == cleanerRefID)
                    {
                        item.IsTarget = true;
                        b = true;
                    }
                }
                else
                    item.IsTarget = false;
            }

            if (itemFirst != null && !b)
                itemFirst.IsTarget = true;

            return b;
        }

        protected override void OnItemAdded(CleanerItem tModelView)
        {
            tModelView.Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(CleanerItem tModelView)
        {
            tModelView.Dispose();
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            for (var i = 0; i < Count; i++)
                this[i].Dispose();
            base.OnListClearing();
        }

        /// <summary>
        /// Goes through the internal setter so that false can be assigned. Each item whose flag
        /// actually flips adds one to ChangeCount.
        /// </summary>
        internal void _CheckTarget(CleanerItem sender)
        {
            for (var i = 0; i < Count; i++)
                if (this[i] == sender)
                    this[i]._IsTarget = true;
                else
                    this[i]._IsTarget = false;
        }

        internal void _IncChangeCount()
        {
            ChangeCount++;
        }
    }
}
