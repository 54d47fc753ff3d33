/*
 * Hooks a control's Paint and Disposed events when it is built, and unhooks both once the control
 * is disposed.
 */
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Drawing.Decorator
{
    public class BackgroundShader
    {
	    private Control _cntrAdd;

	    public BackgroundShader(Control cntrAdd)
	    {
		    _cntrAdd = cntrAdd;
		    _cntrAdd.Paint += _cntrAdd_Paint;
		    _cntrAdd.Disposed += _cntrAdd_Disposed;
	    }

	    private void _cntrAdd_Paint(object sender, PaintEventArgs e)
	    {
	    }

	    private void _cntrAdd_Disposed(object sender, System.EventArgs e)
	    {
		    // Detaching here removes the control's references to this object's handlers.
		    _cntrAdd.Paint -= _cntrAdd_Paint;
		    _cntrAdd.Disposed -= _cntrAdd_Disposed;
	    }
    }
}
