/*
 * Builds a fixed list of preview hosts paired with the file extensions they handle, picks a host
 * from that list for a file path, URL or host type, and disposes the hosts when done.
 * CreatePreviewHostsMapping comes first, and its list is passed to both Create overloads. Each
 * Create call returns a shared instance from the list rather than a new one, so
 * DestroyPreviewHostsMapping must be called last. When nothing matches, both overloads fall back
 * to the first map flagged Default, but only if bUseSystemPreview is true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Helper;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Factory
{
    public class PreviewHandlerHostFactory
    {
        public static List<HostMap> CreatePreviewHostsMapping()
        {
            List<HostMap> previewHandlerHostMapping = new List<HostMap>();

            // Four maps are built in this order, and extension lookup stops at the first hit, so
            // an extension listed twice resolves to the earlier map. None of them sets Default, so
            // with this list the fallback in Create finds nothing.
            HostMap hostMapping = new HostMap(
                new DefaultPreviewHandlerHost(),
                new List<string> { "pdf" }, false);
            previewHandlerHostMapping.Add(hostMapping);

            hostMapping = new HostMap(
                hostName: new BrowserPreviewHandlerHost(),
                listExts: new List<string>
                {
                    "xml","htm","html"
                },
                defaultHost: false);
            previewHandlerHostMapping.Add(hostMapping);

            hostMapping = new HostMap(
                hostName: new ImagePreviewHandlerHost(),
                listExts: new List<string>
                {
                    "tif","tiff","jpg","jpeg","bmp","gif","png"
                }, defaultHost: false);
            previewHandlerHostMapping.Add(hostMapping);

            hostMapping = new HostMap(
                hostName: new TextPreviewHandlerHost(),
                listExts: new List<string>
                {
                    "txt", "text", "log", "ini", "nfo", "cmd", "bat", "reg"
                }, defaultHost: false);
            previewHandlerHostMapping.Add(hostMapping);

            return previewHandlerHostMapping;
        }

        public static void DestroyPreviewHostsMapping(List<HostMap> previewHandlerHostMapping)
        {
            foreach (HostMap map in previewHandlerHostMapping)
            {
                // Disposes each host and nulls its field so the map no longer holds the disposed
                // instance. Entries that are already null are skipped.
                if (map.HostName != null)
                {
                    map.HostName.Dispose();
                    map.HostName = null;
                }
            }

            previewHandlerHostMapping.Clear();
        }

        public static IPreviewHandlerHost Create(string fileName, List<HostMap> previewHandlerHostMapping, bool bUseSystemPreview)
        {
            IPreviewHandlerHost host = null;

            // A path that names an existing file is always treated as a file, even if it also
            // parses as a URL. Only a non-existent path that is a valid URL gets the first browser
            // host in the list.
            if (!File.Exists(fileName) && URLHelper.IsValidURL(fileName))
            {
                // We found out it is a valid URL
                // Get the Browser Preview Handler Host
                foreach (HostMap map in previewHandlerHostMapping)
                {
                    if (map.HostName is BrowserPreviewHandlerHost)
                    {
                        host = map.HostName;
                        break;
                    }
                }

            }

            else
            { 
                
                // Since it is not a valid URL, check if it is an actual file name
                string ext = Path.GetExtension(fileName.ToLower());
                if (!string.IsNullOrEmpty(ext))
                {
                    // Path.GetExtension returns only the last extension with its dot, so
                    // "Report.Final.PDF" gives "pdf", which matches the first map.
                    string strExt = ext.ToLower().Replace(".", string.Empty);
                    foreach (HostMap map in previewHandlerHostMapping)
                    {
                        // Maps without an extension list are skipped, and the inner break plus the
                        // host check stop the search at the first matching map.
                        if (map.ListExts != null)
                        {
                            foreach (string hostExt in map.ListExts)
                            {
                                if (strExt == hostExt)
                                {
                                    host = map.HostName;
                                    break;
                                }
                            }

                            if (host != null)
                                break;
                        }
                    }
                }
            }

            if (host == null)
            {
                if (bUseSystemPreview)
                {
                    HostMap map = previewHandlerHostMapping.FirstOrDefault(t => t.Default);
                    if (map != null)
                        host = map.HostName;
                }
            }

            return host;
        }

        public static IPreviewHandlerHost Create(Type typeHost, List<HostMap> previewHandlerHostMapping, bool bUseSystemPreview)
        {
            IPreviewHandlerHost host = null;

            foreach (HostMap map in previewHandlerHostMapping)
            {
                // Matches the exact runtime type, so a subclass of typeHost is not found. HostName
                // is read without a null check, so this must run before DestroyPreviewHostsMapping
                // nulls the hosts.
                if (map.HostName.GetType() == typeHost)
                {
                    host = map.HostName;
                    break;
                }
            }

            if (host == null)
            {
                if (bUseSystemPreview)
                {
                    HostMap map = previewHandlerHostMapping.FirstOrDefault(t => t.Default);
                    if (map != null)
                        host = map.HostName;
                }
            }

            return host;
        }
    }
}
