/*
 * Describes the Word automation object model as C# interfaces and enums, and starts Word through a
 * ProgID lookup. Create activates a COM instance and hands it to COMProxy.Wrap, so callers work
 * through the Application interface. From Application, Documents leads to Document objects for
 * opening, adding, saving and closing files. IsAvailable is a check that can run before Create and
 * never creates an instance.
 */
using System;
using System.Collections;

namespace WelmeLio.Windows.COMWrapper.Word
{
	public class Instance
	{

		/// <summary>
		/// Returns null when the ProgID lookup yields no type. The `as` cast also gives null if the
		/// wrapped object does not implement Application.
		/// </summary>
		public static Instance.Application Create()
		{
			Type typeFromProgID = Shared.ComHelpers.GetTypeFromProgID("Word.Application");
			if (typeFromProgID != null)
			{
				return COMProxy.Wrap(Activator.CreateInstance(typeFromProgID), typeof(Instance.Application)) as Instance.Application;
			}
			return null;
		}
		
		/// <summary>
		/// Unlike Create, this also requires the found type to report IsCOMObject.
		/// </summary>
		public static bool IsAvailable()
		{
			Type typeFromProgID = Shared.ComHelpers.GetTypeFromProgID("Word.Application");
			return typeFromProgID != null && typeFromProgID.IsCOMObject;
		}
		
		public interface Application
		{
			Instance.Application Application
			{
				get;
			}
			
			int Creator
			{
				get;
			}
			
			object Parent
			{
				get;
			}
			
			string Name
			{
				get;
			}
			
			Instance.Documents Documents
			{
				get;
			}
			
			bool Visible
			{
				get;
				set;
			}
			
			string Version
			{
				get;
			}
			
			bool ScreenUpdating
			{
				get;
				set;
			}
			
			void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
			
			string Path
			{
				get;
			}
		}
		
		public interface Document
		{
			void Activate();
			
			void SaveAs(string FileName, Instance.WdSaveFormat FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, Instance.MsoEncoding Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);
			
			void Close(Instance.WdSaveOptions SaveChanges, ref object OriginalFormat, ref object RouteDocument);
		}
		
		/// <summary>
		/// Extending IEnumerable lets callers walk the open documents with foreach as well as
		/// reading Count.
		/// </summary>
		public interface Documents : IEnumerable
		{
			int Count
			{
				get;
			}
			
			Instance.Application Application
			{
				get;
			}
			
			Instance.Document Item
			{
				get;
			}
			
			void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
			
			Instance.Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible);
			
			Instance.Document Open(string FileName, ref object ConfirmConversions, bool ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
		}
		
		/// <summary>
		/// The values are Windows code page numbers: 65001 for UTF-8 and 1252 for Western.
		/// </summary>
		public enum MsoEncoding
		{
			msoEncodingUTF8 = 65001,
			msoEncodingWestern = 1252
		}
		
		/// <summary>
		/// Members without an initializer continue from the previous value. So wdFormatTemplate is
		/// 1, wdFormatText is 2 and wdFormatUnicodeText is 7, the same value wdFormatEncodedText
		/// states explicitly. The names ending in 97 repeat 0 and 1.
		/// </summary>
		public enum WdSaveFormat
		{
			wdFormatDocument,
			wdFormatDocument97 = 0,
			wdFormatTemplate,
			wdFormatTemplate97 = 1,
			wdFormatText,
			wdFormatTextLineBreaks,
			wdFormatDOSText,
			wdFormatDOSTextLineBreaks,
			wdFormatRTF,
			wdFormatUnicodeText,
			wdFormatEncodedText = 7,
			wdFormatHTML,
			wdFormatWebArchive,
			wdFormatFilteredHTML,
			wdFormatXML,
			wdFormatXMLDocument,
			wdFormatXMLDocumentMacroEnabled,
			wdFormatXMLTemplate,
			wdFormatXMLTemplateMacroEnabled,
			wdFormatDocumentDefault,
			wdFormatPDF,
			wdFormatXPS,
			wdFormatFlatXML,
			wdFormatFlatXMLMacroEnabled,
			wdFormatFlatXMLTemplate,
			wdFormatFlatXMLTemplateMacroEnabled,
			wdFormatOpenDocumentText,
			wdFormatStrictOpenXMLDocument
		}
		
		/// <summary>
		/// wdSaveChanges has no initializer and follows -2, so it equals -1, while
		/// wdDoNotSaveChanges is 0.
		/// </summary>
		public enum WdSaveOptions
		{
			wdDoNotSaveChanges,
			wdPromptToSaveChanges = -2,
			wdSaveChanges
		}
	}
}
