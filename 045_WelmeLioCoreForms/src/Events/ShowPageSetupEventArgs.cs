/*
 * Carries a print document to a page-setup handler and collects two flags back. Shown and
 * RefreshDocument latch: setting true sticks and setting false is ignored, so one handler cannot
 * clear another's report. Only this assembly can construct it.
 */
using System.Drawing.Printing;

namespace WelmeLio.Core.Forms.Events
{
    public class ShowPageSetupEventArgs
    {
        private readonly PrintDocument _printDocument;
        private bool _bShown;
        private bool _bRefresh;


        internal ShowPageSetupEventArgs(PrintDocument printDocument)
        {
            _printDocument = printDocument;
        }


        public PrintDocument PrintDocument { get { return _printDocument; } }


        public bool Shown
        {
            get { return _bShown; }

            set
            {
                if (value)
                    _bShown = true;
            }
        }

        public bool RefreshDocument
        {
            get { return _bRefresh; }
            
            set
            {
                if (value)
                    _bRefresh = true;
            }
        }
    }
}
