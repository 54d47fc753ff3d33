/*
 * Static helpers for probing for Excel and shortening common workbook steps: Create and
 * IsAvailable both resolve the Excel.Application ProgID, and two extension methods add a named
 * sheet or write one cell.
 */
using WelmeLio.Windows.COMWrapper.Excel.Common;
using System;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    public static class ExcelMacro
    {
        /// <summary>
        /// Cached answer for IsAvailable; null means not yet checked, and once set it stays fixed
        /// for the process.
        /// </summary>
        private static bool? _excelAvailable;

        // エクセルが使えるか
        public static ExcelApplication Create()
        {
            Type officeType = Shared.ComHelpers.GetTypeFromProgID("Excel.Application");
            if (officeType != null)
            {
                return new ExcelApplication();
            }
            return null;
        }

        /// <summary>
        /// Excelインストール済みチェック
        /// </summary>
        public static bool IsAvailable()
        {

            // 既にチェック済みの場合はリターン
            if (_excelAvailable.HasValue) return _excelAvailable.Value;

            // Excelインストール済みチェック
            Type officeType = Shared.ComHelpers.GetTypeFromProgID("Excel.Application");
            // A resolved type counts as available only if it is a COM type, and the answer is
            // stored before returning.
            if (officeType != null)
            {
                _excelAvailable = officeType.IsCOMObject;
            }
            else
            {
                _excelAvailable = false;
            }
            return _excelAvailable.Value;
        }

        public static ExcelWorkSheet Sheet(this ExcelWorkbook wb, string name)
        {
            var ws = wb.Worksheets.Add();
            // The sheet is added before it is named, so if setting the name fails the new sheet is
            // already in the workbook.
            ws.Name = name;
            return ws;
        }
        public static void Set(this ExcelWorkSheet ws, int row, int col, object val)
        {
            // The cell wrapper is disposed right after the assignment, even if setting Value
            // throws.
            using (var rg = ws.Cells.Cell(row, col))
            {
                rg.Value = val;
            }
        }
    }

}
