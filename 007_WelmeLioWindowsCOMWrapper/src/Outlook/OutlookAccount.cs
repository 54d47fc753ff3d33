/*
 * Wraps an Outlook account COM object and reads its display name and SMTP address through
 * late-bound dynamic calls.
 */
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Outlook;

public class OutlookAccount(object com) : ComObject(com) {
    private Common.Account _account => (Common.Account)this.CObject;

    internal dynamic Native => this.CObject;

    public string DisplayName => this.Binder.DisplayName;

    public string SmtpAddress => this.Binder.SmtpAddress;
}
