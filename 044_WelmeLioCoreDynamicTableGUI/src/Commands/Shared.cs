namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using System.Windows.Forms;

   /// <summary>
   /// Small helpers and enums used by the table view editing commands.
   /// </summary>
   public static class Shared {
      #region  Form Visibility 

      /// <summary>
      /// Returns null when the argument is not a Control, so callers may pass any selection
      /// container.
      /// </summary>
      public static Form FindForm(Object objPossibleControl) {
         if(objPossibleControl is Control ctlCtonrol) return ctlCtonrol.FindForm();
         return null;
      }
      #endregion
      #region  Move Direction 

      public enum Direction {
         Up,
         Down,
         Left,
         Right
      }
      #endregion
      #region  Shift Order Definition 

      public enum Placement {
         Insert,
         /// <summary>
         /// BeforeSelection is an alias with the same value as Insert, so the two compare equal.
         /// </summary>
         BeforeSelection = Insert,
         AfterSelection,
         Append,
         Overwrite
      }
      #endregion
      #region  Gotos 

      public enum MovementVirtical {
         Top,
         Up,
         Down,
         Bottom
      }
      #endregion
   }
}
