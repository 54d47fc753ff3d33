/*
 * Adds an extension that writes an exception's full ToString text to a LogMessageBuilder as one
 * WriteLine call; a null exception writes nothing.
 */
using System;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Extentions
{
   public static class LogMessageBuilderExtensions
   {
      public static void WriteException(this LogMessageBuilder lmTarget,
                                       Exception expError)
      {
         if (expError != null)
         {
            lmTarget.WriteLine(expError.ToString());
         }
      }
   }
}
