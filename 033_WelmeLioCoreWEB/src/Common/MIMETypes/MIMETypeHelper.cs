using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
   /// <summary>
   /// Looks up the media type of a file extension (with its dot, e.g. ".htm").
   /// </summary>
   public static class MIMETypeHelper
   {
      private static readonly Dictionary<string, string> s_dictKnown = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
      {
         { ".htm", "text/html" }, { ".html", "text/html" }, { ".xhtml", "application/xhtml+xml" },
         { ".txt", "text/plain" }, { ".css", "text/css" }, { ".csv", "text/csv" }, { ".xml", "text/xml" },
         { ".js", "application/javascript" }, { ".json", "application/json" }, { ".pdf", "application/pdf" },
         { ".zip", "application/zip" }, { ".doc", "application/msword" }, { ".rtf", "application/rtf" },
         { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
         { ".xls", "application/vnd.ms-excel" },
         { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
         { ".gif", "image/gif" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" },
         { ".bmp", "image/bmp" }, { ".ico", "image/x-icon" }, { ".svg", "image/svg+xml" }, { ".tif", "image/tiff" },
         { ".tiff", "image/tiff" }, { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".mp4", "video/mp4" },
         { ".avi", "video/x-msvideo" }, { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" }
      };

      /// <summary>
      /// Null when the extension is not in the built-in table.
      /// </summary>
      public static MIMEType FromFileExtension(string strExtention)
      {
         string strType;
         if (strExtention != null && s_dictKnown.TryGetValue(strExtention, out strType))
            return MIMEType.Parse(strType);

         return null;
      }

      /// <summary>
      /// The "Content Type" value of the extension's class key; null where there is none or no
      /// registry to read.
      /// </summary>
      public static MIMEType FromRegistry(string strExtention)
      {
         try
         {
            using (RegistryKey rkExt = Registry.ClassesRoot.OpenSubKey(strExtention))
            {
               string strType = rkExt?.GetValue("Content Type") as string;
               if (!string.IsNullOrEmpty(strType))
                  return MIMEType.Parse(strType);
            }
         }
         catch (Exception)
         {
         }

         return null;
      }
   }
}
