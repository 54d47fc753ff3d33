/*
 * Declares Word's automation interfaces: Application gives Documents, which opens or adds a
 * Document. That Document can then be saved with SaveAs2 and closed, after which Quit ends Word.
 * Calls go through IDispatch by member name, but arguments are passed by position, so parameter
 * order must match Word's own.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Word.Common
{
    [ComImport]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Application
    {
        Documents Documents { get; }

        bool Visible { get; set; }

        /// <summary>
        /// Setting this to false stops Word from redrawing while commands run.
        /// </summary>
        bool ScreenUpdating { get; set; }

        /// <summary>
        /// Quit shuts down this Word instance, so call it after the documents are closed.
        /// </summary>
        void Quit();
    }

    [ComImport]
    [Guid("0002096C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Documents
    {
        /// <summary>
        /// Each [Optional] object argument that is left out is passed as Type.Missing, so Word uses
        /// its own default for it.
        /// </summary>
        Document Open(
            [In][MarshalAs(UnmanagedType.BStr)] string fileName,
            [In][Optional] object confirmConversions,
            [In][Optional] object readOnly,
            [In][Optional] object addToRecentFiles,
            [In][Optional] object passwordDocument,
            [In][Optional] object passwordTemplate,
            [In][Optional] object revert,
            [In][Optional] object writePasswordDocument,
            [In][Optional] object writePasswordTemplate,
            [In][Optional] object format,
            [In][Optional] object encoding,
            [In][Optional] object visible,
            [In][Optional] object openAndRepair,
            [In][Optional] object documentDirection,
            [In][Optional] object noEncodingDialog,
            [In][Optional] object xmlTransform);

        Document Add(
            [In][Optional] object template,
            [In][Optional] object newTemplate,
            [In][Optional] object documentType,
            [In][Optional] object visible);
    }

    [ComImport]
    [Guid("0002096B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Document
    {
        /// <summary>
        /// fileFormat takes a boxed Word save-format number, such as a WdSaveFormat value, and any
        /// argument left out keeps Word's default.
        /// </summary>
        void SaveAs2(
            [In][MarshalAs(UnmanagedType.BStr)] string fileName,
            [In][Optional] object fileFormat,
            [In][Optional] object lockComments,
            [In][Optional] object password,
            [In][Optional] object addToRecentFiles,
            [In][Optional] object writePassword,
            [In][Optional] object readOnlyRecommended,
            [In][Optional] object embedTrueTypeFonts,
            [In][Optional] object saveNativePictureFormat,
            [In][Optional] object saveFormsData,
            [In][Optional] object saveAsAoceLetter,
            [In][Optional] object encoding,
            [In][Optional] object insertLineBreaks,
            [In][Optional] object allowSubstitutions,
            [In][Optional] object lineEnding,
            [In][Optional] object addBiDiMarks);

        void Activate();

        /// <summary>
        /// Leaving saveChanges out lets Word apply its default handling of unsaved changes.
        /// </summary>
        void Close([In][Optional] object saveChanges);
    }
}
