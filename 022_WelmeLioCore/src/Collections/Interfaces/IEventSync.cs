using System;


namespace WelmeLio.Core.Collections.Interfaces
{
   /// <summary>
   /// Posable interface to syc with the streeing windows.forms target.
   /// </summary>
   /// 
   /// <remarks>
   /// This is suboptimal but basicaly because Windows.Form do not provide
   /// a interface for the ISynchronizeInvoke interface I have to
   /// use a set type. Make sure you only use the Windows.Form object
   /// with this library.
   /// </remarks>
   public interface IEventSync
   {
      /// <summary>
      /// Invokes the specified event handler.
      /// </summary>
      /// <param name="eventHandler">The event handler.</param>
      /// <param name="sender">The sender.</param>
      /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
      void Invoke(Delegate eventHandler, object sender, EventArgs eventArgs);
      /// <summary>
      /// Begins invocation of a specified event synced to a specified control.
      /// </summary>
      /// <param name="eventHandler">The event handler.</param>
      /// <param name="sender">Who is calling.</param>
      /// <param name="eventArgs">Contains whatever data the consumer needs</param>
      void BeginInvoke(Delegate eventHandler, object sender, EventArgs eventArgs);
   }
}
