/*
 * Fills the display settings of a column descriptor from another descriptor: storage type, format,
 * null text, read-only, width, wrap, alignment and text-editor flag. AutoConfigure builds a
 * TemplateColumn with culture-dependent defaults for the destination's own storage type, then
 * merges it in through UpdateFromCopy. Both merge methods treat Text as the unset storage type, a
 * zero-length string as an unset Format or NullText, and null as unset for the other settings.
 * bOverwrite decides whether settings the destination already has may be replaced.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Template;
using StorageType = WelmeLio.Core.DynamicTable.ReportSource.Column.StorageType;
using HAlignment = WelmeLio.Core.DynamicTable.ReportSource.Column.HAlignment;
namespace WelmeLio.Core.DynamicTable.Extensions
{
    public static class ColumnDescriptorExtensions
    {
        /// <summary>
        /// With bOverwrite false, only unset settings of colDest receive defaults. With true, every
        /// default the template carries replaces the current value. Storage types without a case
        /// leave the template as constructed.
        /// </summary>
        public static void AutoConfigure(this IColumnDescriptor colDest, bool bOverwrite)
        {
            TemplateColumn colAutoConfig = new TemplateColumn();
            switch (colDest.ColumnType)
            {
                case StorageType.Text:
                    colAutoConfig.OuputWidth = null;
                    break;
                case StorageType.Date:
                    colAutoConfig.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    // Every word character of the pattern becomes a dash while separators stay, so
                    // a short date pattern of M/d/yyyy gives a null text of -/-/----.
                    colAutoConfig.NullText = Regex.Replace(colAutoConfig.Format, @"\w", @"-");
                    colAutoConfig.Alignment = HAlignment.Right;
                    break;
                case StorageType.Time:
                    colAutoConfig.Format = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    colAutoConfig.NullText = Regex.Replace(colAutoConfig.Format, @"\w", @"-");
                    colAutoConfig.Alignment = HAlignment.Right;
                    break;
                case StorageType.DateTime:
                    // Joins the date and time patterns with a space. For M/d/yyyy and h:mm:ss tt
                    // the format is M/d/yyyy h:mm:ss tt and the null text is -/-/---- -:--:-- --.
                    colAutoConfig.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    colAutoConfig.NullText = Regex.Replace(colAutoConfig.Format, @"\w", @"-");
                    colAutoConfig.Alignment = HAlignment.Right;
                    break;
                case StorageType.Number:
                case StorageType.Decimal:
                    colAutoConfig.Format = "G";
                    colAutoConfig.NullText = "-";
                    colAutoConfig.Alignment = HAlignment.Right;
                    break;
                case StorageType.Currency:
                    colAutoConfig.Format = "C";
                    colAutoConfig.NullText = "-.--";
                    colAutoConfig.Alignment = HAlignment.Right;
                    break;
                case StorageType.Boolean:
                    colAutoConfig.Format = "Yes;No";
                    colAutoConfig.NullText = "-";
                    colAutoConfig.Alignment = HAlignment.Center;
                    break;
                case StorageType.Percent:
                    colAutoConfig.Format = "P";
                    colAutoConfig.NullText = "-";
                    colAutoConfig.Alignment = HAlignment.Right;
                    break;
            }
            // The merge copies only template values that are set, so a setting the template leaves
            // unset never clears colDest, even when bOverwrite is true.
            UpdateFromCopy(colDest, colAutoConfig, bOverwrite);
        }
        /// <summary>
        /// Copies a setting when the destination's is unset and the source's is set, or always when
        /// bOverwrite is true. In the overwrite case unset source values are copied too, so this
        /// can clear settings colDest already has; with bOverwrite true and a Text source, a Date
        /// destination becomes Text.
        /// </summary>
        public static void SetFromCopy(this IColumnDescriptor colDest, IColumnDescriptor colSource, bool bOverwrite)
        {
            // With bOverwrite false, a Text destination takes a Date source's type, while a Number
            // destination keeps Number.
            if ((colDest.ColumnType == StorageType.Text && colSource.ColumnType != StorageType.Text) | bOverwrite)
            {
                colDest.ColumnType = colSource.ColumnType;
            }
            if ((colDest.Format.Length == 0 && colSource.Format.Length > 0) | bOverwrite)
            {
                colDest.Format = colSource.Format;
            }
            if ((colDest.NullText.Length == 0 && colSource.NullText.Length > 0) | bOverwrite)
            {
                colDest.NullText = colSource.NullText;
            }
            if ((colDest.ReadOnly == null && colSource.ReadOnly != null) | bOverwrite)
            {
                colDest.ReadOnly = colSource.ReadOnly;
            }
            if ((colDest.OuputWidth == null && colSource.OuputWidth != null) | bOverwrite)
            {
                colDest.OuputWidth = colSource.OuputWidth;
            }
            if ((colDest.AllowWrap == null && colSource.AllowWrap != null) | bOverwrite)
            {
                colDest.AllowWrap = colSource.AllowWrap;
            }
            if ((colDest.Alignment == null && colSource.Alignment != null) | bOverwrite)
            {
                colDest.Alignment = colSource.Alignment;
            }
            if ((colDest.UseTextEditor == null && colSource.UseTextEditor != null) | bOverwrite)
            {
                colDest.UseTextEditor = colSource.UseTextEditor;
            }
        }
        /// <summary>
        /// Differs from SetFromCopy only under bOverwrite: the source value must still be set to be
        /// copied, so an overwrite replaces settings but never clears them. With bOverwrite true, a
        /// Date destination and a Text source leave the destination as Date, and a source with an
        /// empty Format leaves the destination's Format unchanged.
        /// </summary>
        public static void UpdateFromCopy(this IColumnDescriptor colDest, IColumnDescriptor colSource, bool bOverwrite)
        {
            if (colDest.ColumnType == StorageType.Text | bOverwrite)
            {
                if (colSource.ColumnType != StorageType.Text)
                {
                    colDest.ColumnType = colSource.ColumnType;
                }
            }
            if (colDest.Format.Length == 0 | bOverwrite)
            {
                if (colSource.Format.Length > 0)
                {
                    colDest.Format = colSource.Format;
                }
            }
            if (colDest.NullText.Length == 0 | bOverwrite)
            {
                if (colSource.NullText.Length > 0)
                {
                    colDest.NullText = colSource.NullText;
                }
            }
            if ((colDest.ReadOnly == null) | bOverwrite)
            {
                if (colSource.ReadOnly != null)
                {
                    colDest.ReadOnly = colSource.ReadOnly;
                }
            }
            if ((colDest.OuputWidth == null) | bOverwrite)
            {
                if (colSource.OuputWidth != null)
                {
                    colDest.OuputWidth = colSource.OuputWidth;
                }
            }
            if ((colDest.AllowWrap == null) | bOverwrite)
            {
                if (colSource.AllowWrap != null)
                {
                    colDest.AllowWrap = colSource.AllowWrap;
                }
            }
            if ((colDest.Alignment == null) | bOverwrite)
            {
                if (colSource.Alignment != null)
                {
                    colDest.Alignment = colSource.Alignment;
                }
            }
            if ((colDest.UseTextEditor == null) | bOverwrite)
            {
                if (colSource.UseTextEditor != null)
                {
                    colDest.UseTextEditor = colSource.UseTextEditor;
                }
            }
        }
    }

}
