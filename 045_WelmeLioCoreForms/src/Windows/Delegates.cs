/*
 * Callback delegate types plus a helper that runs a SetTextCallback on the control's thread
 * through Control.Invoke.
 */
namespace WelmeLio.Core.Forms.Windows
{
  public class Delegates
  {
    public delegate void SetTextCallback(string strText);
    public delegate void SimpleCallback();

    public static void SetText(System.Windows.Forms.Control cntrDest, SetTextCallback delInvoke, string strText)
    {
      cntrDest.Invoke(delInvoke, new object[] { strText });
    }
  }
}
