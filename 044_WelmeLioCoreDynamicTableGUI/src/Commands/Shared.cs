/*
 * Holds helpers and enums shared by the grid commands. FindForm supplies the owner form for
 * clipboard error messages. ToDelimeters turns a SeparatorFormat into the DelimeterSet used by the
 * copy export and the paste parser. The enums name directions, paste placements and vertical
 * movements.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using System.Windows.Forms;
   using WelmeLio.Core.Text.Gui.TabularParser.FormatList;
   using WelmeLio.Core.TextTable.Shared;

   public static class Shared {
      #region  Form Visibility 

      public static Form FindForm(Object objPossibleControl) {
         // Anything that is not a Control yields null.
         if(objPossibleControl is Control ctlCtonrol) return ctlCtonrol.FindForm();
         return null;
      }
      #endregion
      #region  Separator Formats 

      /// <summary>
      /// The format's tokens as the delimiter set that the table's exports and parsers take.
      /// </summary>
      public static DelimeterSet ToDelimeters(SeparatorFormat sfFormat) {
         // Only the open, close and separator tokens are carried into the new set; any other
         // DelimeterSet members keep their defaults.
         WelmeLio.Core.Text.TabularParser.TokenSet tsFormat = sfFormat.ToTokens();
         return new DelimeterSet { FieldOpen = tsFormat.FieldOpen, FieldClose = tsFormat.FieldClose, FieldSeparate = tsFormat.FieldSeparate };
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
         /// BeforeSelection shares the value 0 with Insert, so the two names are interchangeable in
         /// comparisons. The paste command tests only Append and Overwrite and treats the rest
         /// alike.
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
