/*
 * Holds the settings shared by application-based preview helpers: a process name, the handled
 * extensions and a resize flag. Each subclass supplies its own Startup and Cleanup.
 */
using System.Collections.Generic;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Helper
{
    public abstract class AppPreviewHelperBase : IPreviewHelper
    {
        public string ProcessName { get; set; }

        public abstract void Startup();

        public abstract void Cleanup();

        public List<string> Extensions { get; set; }

        public bool DoPreviewOnResize { get; set; }
    }
}
