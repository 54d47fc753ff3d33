using System.Windows.Forms;
using WelmeLio.Core.Forms.HelpStructure;

namespace WelmeLio.Core.Forms.HelpStructure
{
	/// <summary>
	/// Help required delegate
	/// </summary>
	/// <param name="cntrlSource">Control Implementing Interface</param>
	/// <param name="tHelpID">The ID of the help topic</param>
	public delegate void HelpRequiredDelegate<T>(Control cntrlSource, T tHelpID);

	/// <summary>
	/// Event delegate for help requests on implmentatinos of IHelpDocable
	/// </summary>
	/// <param name="sender">Control Implementing Interface</param>
	/// <param name="e">Event arguments containg IDs</param>
	public delegate void HelpRequiredEventHandler<T>(object sender, HelpRequiredEventArgs<T> e);
}
