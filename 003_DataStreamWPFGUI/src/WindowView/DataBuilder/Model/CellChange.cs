/*
 * Pairs a cleaner reference with a clean rule as two settable properties, and has no behavior of
 * its own.
 */
using DataApp.Shared.Engine.DataClean.Rules;
using DataStream.Engine.Job.CleanerManagement;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Model
{
    public class CellChange
    {
        #region   =============== Attributes ===============


        public CleanerReference Reference { get; set; }

        public CleanRule_Base Rule { get; set; }




        #endregion ============== Attributes ===============
    }
}
