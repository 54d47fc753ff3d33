/*
 * Pairs one preview host with the lowercase, dotless extensions it serves, plus a flag marking it
 * as the fallback host used when no extension or type matches.
 */
using System.Collections.Generic;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Helper
{
    public class HostMap
    {
        public IPreviewHandlerHost HostName;
        public List<string> ListExts;
        public bool Default;

        public HostMap(IPreviewHandlerHost hostName, List<string> listExts, bool defaultHost)
        {
            HostName = hostName;
            ListExts = listExts;
            Default = defaultHost;
        }
    }
}
