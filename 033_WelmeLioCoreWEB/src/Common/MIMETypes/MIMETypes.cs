/*
 * Holds the top-level media type names as lowercase string constants, so code can compare a parsed
 * main type against one fixed spelling instead of scattered literals.
 */
namespace WelmeLio.Core.WEB.Common.MIMETypes
{
   /// <summary>
   /// Main type names, as MIMEType.MainType holds them.
   /// </summary>
   public static class MIMETypes
   {
      public const string Application = "application";
      public const string Audio = "audio";
      public const string Font = "font";
      public const string Image = "image";
      public const string Message = "message";
      public const string Text = "text";
      public const string Video = "video";
      public const string X_Conference = "x-conference";
      public const string XtypeMultipart = "multipart";
      public const string Unknown = "";
   }
}
