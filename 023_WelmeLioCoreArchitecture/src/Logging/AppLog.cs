/*
 * Gives the process one shared TargetSinkMulti. It is created on the first read of Output, and
 * every later read returns the same instance.
 */
using WelmeLio.Core.Architecture.Logging.Target;

namespace WelmeLio.Core.Architecture.Logging
{
   public static class AppLog
   {
      private static TargetSinkMulti s_targetSinks = null;

      public static TargetSinkMulti Output
      {
         get
         {
            // Locking on the type object stops two threads reading Output for the first time from
            // each creating their own instance.
            lock (typeof(AppLog))
            {
               if (s_targetSinks == null)
               {
                  s_targetSinks = new TargetSinkMulti();
               }

               return s_targetSinks;
            }
         }
      }
   }
}
