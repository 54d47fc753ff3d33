using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.HorizontalMouse
{
    /// <summary>
    /// Mouse horizontal wheel event arguments
    /// <para><a href="http://stackoverflow.com/a/4045305/37714">http://stackoverflow.com/a/4045305/37714</a></para>
    /// </summary>
    public class MouseHorizontalWheelEventArgs : MouseEventArgs
    {
        #region Members
        /// <summary>
        /// Holds the amount that the wheel has been rotated.
        /// </summary>
        public int HorizontalDelta { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="mouse">Reference to the mouse device object responsible for creating the event arguments.</param>
        /// <param name="timestamp">The time at which the event occurred</param>
        /// <param name="horizontalDelta">a signed equate of the amount that the wheel has been rotated</param>
        public MouseHorizontalWheelEventArgs(MouseDevice mouse, int timestamp, int horizontalDelta) : base(mouse, timestamp) => HorizontalDelta = horizontalDelta;
        #endregion
    }
}
