/*
 * Message parameter asking for a window to close, with an optional nullable result.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.WPFGUI.Messages
{
  public class MsgCloseWindow : IParameter
  {
    public MsgCloseWindow()
    {
    }

    public MsgCloseWindow(bool? bResult)
    {
      Result = bResult;
    }

    public bool? Result { get; set; }
  }
}
