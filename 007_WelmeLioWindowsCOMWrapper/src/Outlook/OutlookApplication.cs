/*
 * Starts Outlook from its registered ProgID on construction and returns namespace lookups and
 * newly created items through Wrap.
 */
using System;
using WelmeLio.Windows.COMWrapper.Outlook.Common;
using WelmeLio.Windows.COMWrapper.Outlook.Constant;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    public class OutlookApplication : ComObject
    {
        /// <summary>
        /// If the ProgID is not registered, GetTypeFromProgID returns null and CreateInstance
        /// throws.
        /// </summary>
        public OutlookApplication() : base(Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"))) { }

        Application App => (Application)CObject;

        public OutlookNameSpace GetNameSpace(string mapi)
        {
            return Wrap<OutlookNameSpace>(Binder.GetNamespace(mapi));
        }

        public OutlookMailItem CreateItem(OlItemType itemType)
        {
            return Wrap<OutlookMailItem>(Binder.CreateItem(itemType));
        }
    }
}
