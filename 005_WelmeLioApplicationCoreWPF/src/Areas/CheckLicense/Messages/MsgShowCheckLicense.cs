/*
 * Message asking for the license check dialog to be shown. It carries whether the check was
 * started manually (false by default) and a Token that any holder may set.
 */
using System;
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages
{
	public class MsgShowCheckLicense : MsgInteractive
	{
        public MsgShowCheckLicense()
		{
            ManualStart = false;
		}
        public MsgShowCheckLicense(Boolean manualStart)
        {
            ManualStart = manualStart;
        }

        /// <summary>
        /// The private setter means this value is fixed by the constructor when the message is
        /// created.
        /// </summary>
        public Boolean ManualStart { get; private set; }
        /// <summary>
        /// Gets or sets the License Coverage that is completed
        /// </summary>
        public ExecutionToken Token { get; set; }
	}
}
