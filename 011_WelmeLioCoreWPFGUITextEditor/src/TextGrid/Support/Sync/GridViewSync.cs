/*
 * Keeps two grid models in step. When the left or right model reports a horizontal scroll, a new
 * top row, a column width or a frozen row, the matching Sync method applies the same value to the
 * other model and returns whether that model accepted a change. A shared _inSync flag is set for
 * the length of each call, so any Sync call made while another is running returns false at once,
 * and a change applied to the target cannot bounce back to the sender. Column widths travel only
 * through a column map given at construction.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Sync
{
    public class GridViewSync
    {
        #region Private Members
        /// <summary>
        /// The left side model used in the synchronisation
        /// </summary>
        private readonly TextGridModelBase _fastGridModelLeft;

        /// <summary>
        /// The right side model used in the synchronisation
        /// </summary>
        private readonly TextGridModelBase _fastGridModelRight;

        /// <summary>
        /// Maps the column used on the left grid to the corresponding shifted column on the right grid
        /// </summary>
        private readonly Dictionary<int, int> _mapLeftToRight;

        /// <summary>
        /// Indicates that a synchronisation is in progress
        /// </summary>
        private bool _inSync;

        /// <summary>
        /// Maps the column used on the right grid to the corresponding shifted column on the left grid
        /// </summary>
        private readonly Dictionary<int, int> _mapRightToLeft;

        /// <summary>
        /// These two switches gate only SyncColumnPosition and SyncTopRow; width and frozen-row
        /// syncing ignore them.
        /// </summary>
        private bool _enableHorizontal = true;
        private bool _enableVertical = true;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Without a column map, SyncColumnWidth always returns false, while scroll, top-row and
        /// frozen-row syncing still work.
        /// </summary>
        public GridViewSync(IFastGridModel fastGridModelLeft, IFastGridModel fastGridModeRight)
        {
            _fastGridModelLeft = fastGridModelLeft as TextGridModelBase;
            _fastGridModelRight = fastGridModeRight as TextGridModelBase;

            _mapLeftToRight = null;
            _mapRightToLeft = null;
        }

        public GridViewSync(IFastGridModel fastGridModelLeft, IFastGridModel fastGridModeRight,
            (int Left, int Right)[] columnMap)
        {
            _fastGridModelLeft = fastGridModelLeft as TextGridModelBase;
            _fastGridModelRight = fastGridModeRight as TextGridModelBase;

            // ToDictionary throws on a repeated key, so each left column and each right column may
            // appear only once; the pairs (0,3) and (1,3) fail when the right-to-left map is
            // built.
            _mapLeftToRight = columnMap.ToDictionary(map => map.Left, map => map.Right);
            _mapRightToLeft = columnMap.ToDictionary(map => map.Right, map => map.Left);
        }

        public bool EnableHorizontal
        {
            get => _enableHorizontal;
            set => _enableHorizontal = value;
        }

        public bool EnableVertical
        {
            get => _enableVertical;
            set => _enableVertical = value;
        }

        #endregion Constructors

        #region Public Functions

        /// <summary>
        /// The position is passed as a percentage, so grids of different widths line up
        /// proportionally; a sender that is neither model changes nothing and gives false.
        /// </summary>
        public bool SyncColumnPosition(IFastGridModel sender, double scrollPositionPerc)
        {
            if (!_enableHorizontal) return false;

            if (_inSync)
                return false;

            TextGridModelBase syncModel = null;

            try
            {
                _inSync = true;

                if (sender == _fastGridModelLeft)
                    if (_fastGridModelRight.SetColumnScrollPercent(scrollPositionPerc))
                    {
                        syncModel = _fastGridModelRight;
                    }

                if (sender == _fastGridModelRight)
                    if (_fastGridModelLeft.SetColumnScrollPercent(scrollPositionPerc))
                    {
                        syncModel = _fastGridModelLeft;
                    }
            }
            finally
            {
                // Cleared in finally so that an exception from the target model does not leave
                // every later sync blocked.
                _inSync = false;
            }

            return syncModel != null;
        }

        public bool SyncTopRow(IFastGridModel sender, int topRow)
        {
            if (!_enableVertical) return false;

            if (_inSync)
                return false;

            TextGridModelBase syncModel = null;

            try
            {
                _inSync = true;

                // The row index is passed as is, with no column-style mapping.
                if (sender == _fastGridModelLeft)
                    if (_fastGridModelRight.SetTopRowVisible(topRow))
                    {
                        syncModel = _fastGridModelRight;
                    }

                if (sender == _fastGridModelRight)
                    if (_fastGridModelLeft.SetTopRowVisible(topRow))
                    {
                        syncModel = _fastGridModelLeft;
                    }
            }
            finally
            {
                _inSync = false;
            }

            return syncModel != null;
        }

        /// <summary>
        /// The source column is translated through the map. With the pair (2,5), a new width of 80
        /// on left column 2 is set on right column 5; a column missing from the map gives false.
        /// </summary>
        public bool SyncColumnWidth(IFastGridModel sender, int sourceColumn, double width)
        {
            if (_inSync)
                return false;

            if (_mapLeftToRight == null)
                return false;

            TextGridModelBase syncModel = null;
            try
            {
                _inSync = true;

                if (sender == _fastGridModelLeft && _mapLeftToRight.TryGetValue(sourceColumn, out var right))
                    if (_fastGridModelRight.SetColumnWidth(right, width))
                    {
                        syncModel = _fastGridModelRight;
                    }

                if (sender == _fastGridModelRight && _mapRightToLeft.TryGetValue(sourceColumn, out var left))
                    if (_fastGridModelLeft.SetColumnWidth(left, width))
                    {
                        syncModel = _fastGridModelLeft;
                    }
            }
            finally
            {
                _inSync = false;
            }

            // Only the model that accepted the width is invalidated, and this happens after the
            // guard is already cleared.
            if (syncModel != null)
                syncModel.InvalidateAll();

            return syncModel != null;
        }

        /// <summary>
        /// The frozen value, including null, is passed through unchanged, and the target is
        /// invalidated only when it reports a change.
        /// </summary>
        public bool SyncFrozenRow(IFastGridModel sender, int? frozen)
        {
            if (_inSync)
                return false;

            TextGridModelBase syncModel = null;
            try
            {
                _inSync = true;

                if (sender == _fastGridModelLeft)
                    if (_fastGridModelRight.SetFrozenRow(frozen))
                    {
                        syncModel = _fastGridModelRight;
                    }

                if (sender == _fastGridModelRight)
                    if (_fastGridModelLeft.SetFrozenRow(frozen))
                    {
                        syncModel = _fastGridModelLeft;
                    }
            }
            finally
            {
                _inSync = false;
            }

            if (syncModel != null)
                syncModel.InvalidateAll();

            return syncModel != null;
        }
        #endregion Pubilc Functions
    }

}
