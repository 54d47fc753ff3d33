/*
 * Looks up Outlook accounts by position or by name. Find walks every index and passes each account
 * to SameAccount, which compares display name and SMTP address without regard to case.
 */
using WelmeLio.Windows.COMWrapper.Outlook.Common;
using WelmeLio.Windows.COMWrapper.Shared;
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    public class OutlookAccountCollection : ComObject
    {
        public OutlookAccountCollection(object com) : base(com) { }

        private Accounts _accounts => (Accounts)CObject;

        public int Count
        {
            get { return Binder.Count; }
        }

        public OutlookAccount this[int index]
        {
            get { return Wrap<OutlookAccount>(Binder[index]); }
        }

        /// <summary>
        /// Find an account by display name or SMTP address (case-insensitive).
        /// </summary>
        public OutlookAccount Find(string name)
        {
            // A null or blank name returns null before any COM call is made.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            // Count is read once, and indices run from 1 to count because Outlook collections are
            // one-based.
            int count = Count;
            for (int i = 1; i <= count; i++)
            {
                OutlookAccount account;
                // An account whose fetch throws COMException is skipped and the search goes on.
                try
                {
                    account = this[i];
                }
                catch (COMException)
                {
                    continue;
                }

                if (account == null)
                {
                    continue;
                }

                // The first match in index order is returned, so a later account with the same
                // name is never reached.
                if (SameAccount(account, name))
                {
                    return account;
                }
            }

            return null;
        }

        private static bool SameAccount(OutlookAccount account, string name)
        {
            string displayName;
            string smtp;

            try { displayName = account.DisplayName; }
            catch (COMException) { displayName = string.Empty; }

            try { smtp = account.SmtpAddress; }
            catch (COMException) { smtp = string.Empty; }

            if (string.Equals(displayName, name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.Equals(smtp, name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
