/*
 * Holds a verb and its arguments, sent between instances as JSON.
 */
using System;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace WelmeLio.ApplicationCore.Forms.Instance
{
    public class RemoteCommand
    {
        public String Verb { get; set; }

        public String[] Arguments { get; set; }
    }

}
