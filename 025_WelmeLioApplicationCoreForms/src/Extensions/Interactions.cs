using System;
using System.Linq;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Forms.Dialogs;
using WelmeLio.Core;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Target;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Direct;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

namespace WelmeLio.ApplicationCore.Forms.Extensions
  {
  /// <summary>
  /// What is internal or external interactions with the user
  /// </summary>
  public static class Interactions
    {
    /// <summary>
    /// Checks if we have any execution license and shows the LicenseErrorDialog if we do not
    /// </summary>
    /// <param name="contextForm">Context form instance</param>
    /// <param name="frmOwner">If a LicenseErrorDialog is needed what should it's owner be</param>
    /// <returns>If a license exists</returns>
    internal static bool HaveLicenseCheck(this ExecutionContextForm contextForm, Form frmOwner)
      {
      // The licence is checked again after the dialog closes, so a licence added from the dialog
      // counts at once.
      if (!contextForm.HasAnyLicense())
        using (LicenseFetch licenseErrorDialog = new LicenseFetch())
          licenseErrorDialog.ShowDialog(frmOwner);

      return(contextForm.HasAnyLicense());
      } // HaveLicenseCheck

    /// <summary>
    /// Performs Version check if has been called long enough
    /// (only really meant for start of execution)  Interaction
    /// </summary>
    /// <param name="contextForm">The context form</param>
    internal static void LicenseStartCheck(this ExecutionContextForm contextForm)
      {
      // The form is always shown at start, whatever the time since the last check.
      CheckLicenseShowForm(contextForm);
      } // LicenseStartCheck

    /// <summary>
    /// Starts the online checks due at start: a licence check while any licence still needs one
    /// (its reply carries the latest version too), else a version check once the gap in days
    /// since the last check has passed. Replies are processed on the forms thread.
    /// </summary>
    /// <param name="contextForm">The context form</param>
    internal static void NewVersionStartCheck(this ExecutionContextForm contextForm)
      {
      if (contextForm.Licenses?.HaveInvalidLicenses() == true)
        {
        contextForm.StartLicenseCheck(licenseCheckResponse => ProcessOnlineLicense(contextForm, licenseCheckResponse));
        return;
        } // if

      Setting settingOnline = contextForm.AppSettings.AddPath(@"Application\Online");
      if (settingOnline.GetValue("VersionCheckEnabled", true))
        {
        // A stored date in the future is pulled back to now; the gap counts whole days and is
        // clamped to 0..14 as NewVersionScheduleCheck stores it.
        DateTime dtLast = settingOnline.GetValue("LastVersionCheck", DateTime.Now);
        if (dtLast > DateTime.Now)
          dtLast = DateTime.Now;
        int iDaysGap = Math.Min(14, Math.Max(0, settingOnline.GetValue("VersionCheckGap", 1)));

        if (DateTime.Now - dtLast.Date > TimeSpan.FromDays(iDaysGap))
          {
          contextForm.StartVersionCheck(versionResponse => ProcessOnlineVersion(contextForm, versionResponse));
          // A gap set by NewVersionScheduleCheck applies to one interval only.
          settingOnline["VersionCheckGap"] = 1;
          } // if
        } // if
      } // NewVersionStartCheck

    /// <summary>
    /// Changes the schedule to check in the future to online verify 
    /// </summary>
    /// <param name="contextForm">Call stack context</param>
    /// <param name="intDays">Days to wait before next (clamped between 0 and 14)</param>
    internal static void NewVersionScheduleCheck(this ExecutionContextForm contextForm, int intDays)
      {
      Setting     settingApp = contextForm.AppSettings.AddPath(@"Application\Online");

      // Clamped to the range 0 to 14; for example -3 becomes 0 and 30 becomes 14.
      int         iDaysFilter = Math.Max(0, intDays);
      iDaysFilter = Math.Min(14, iDaysFilter);

      settingApp["VersionCheckGap"]  = iDaysFilter;
      settingApp["VersionCheckEnabled"] = true;
      } // NewVersionScheduleCheck
    
    /// <summary>
    /// Processes a single version number for new version
    /// </summary>
    /// <param name="contextForm">The context form</param>
    /// <param name="latestVersion">The string version number</param>
    /// <returns>Is a newer version available or not</returns>
    private static bool NewVersionProcess(this ExecutionContextForm contextForm, String latestVersion)
      {
      // Both strings must parse as System.Version; a malformed value throws, and the Sync_ callers
      // log it.
      Version version       = new Version(contextForm.ProductVersion);
      Version onlVersion    = new Version(latestVersion);

      Setting settingOnline = contextForm.AppSettings.AddPath("Application\\Online");
      // The time is stored before comparing, so a check counts as done even when no newer version
      // exists.
      settingOnline["LastVersionCheck"] = DateTime.Now;
      if (onlVersion >= version)
        settingOnline["OnlineLicense"] = latestVersion;

      if (onlVersion > version)
        {
        AppLog.Output.WriteWarning("Online version detected '" + onlVersion + "' newer than '" + version + "'", "Online Version Check");
        return (true);
        } // if
      return (false);
      } // NewVersionProcess

    private static void CheckLicenseShowForm(this ExecutionContextForm contextForm)
      {
      using (LicenseCheck licenceCheckForm = new LicenseCheck())
        licenceCheckForm.ShowDialog();
      } // CheckLicenseShowForm

    /// <summary>
    /// Ask user what to do with a new version
    /// </summary>
    /// <param name="contextForm">The context form</param>
    private static void NewVersionShowMessage(this ExecutionContextForm contextForm, String newVersion)
      {
      // Without a primary licence there is no download link, so the user is not asked.
      if (contextForm.PrimaryLicense != null)
        {
        DialogResult dlgResult = MessageBox.Show("A new version (" + newVersion + ") of " + contextForm.ProductName + " is available.\n\nWould you like to download it ?", contextForm.ProductName + " - New Version", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        switch (dlgResult)
          {
          case DialogResult.Yes:    License licCurrent = contextForm.PrimaryLicense;
                                    if (licCurrent != null)
                                      WelmeLio.Core.Forms.Windows.Functions.OpenURL(licCurrent.MakeProductLink("Download"));
                                    break;
          // "No" postpones the next check by a week; "Cancel" postpones it by one day.
          case DialogResult.No:     NewVersionScheduleCheck(contextForm, 7);
                                    break;
          case DialogResult.Cancel: NewVersionScheduleCheck(contextForm, 1);
                                    break;
          } // switch
        } // if
      } // NewVersionShowMessage

    private delegate void _ProcessOnlineLicense(ExecutionContextForm contextForm, LicenseCheckResponse licenseCheckResponse);

    private delegate void _ProcessOnlineVersion(ExecutionContextForm contextForm, VersionResponse versionResponse);

    /// <summary>
    /// Process an online license response, updates execution token and performs version
    /// checking. (Self cross-threading, should be called from a worker thread)
    /// </summary>
    /// <param name="contextForm">Context form that is making the call</param>
    /// <param name="licenseCheckResponse">License response from cloud request</param>
    private static void ProcessOnlineLicense(this ExecutionContextForm contextForm, LicenseCheckResponse licenseCheckResponse)
      {
      _ProcessOnlineLicense syncProcessOnlineLicense = Sync_ProcessOnlineLicense;
      // Online responses come back on a worker thread; the work is moved to the forms thread
      // because it shows dialogs and changes settings.
      contextForm.CallOnFormsThread(syncProcessOnlineLicense, contextForm, licenseCheckResponse);
      } // ProcessOnlineLicense

    private static void Sync_ProcessOnlineLicense(this ExecutionContextForm contextForm, LicenseCheckResponse licenseCheckResponse)
      {
      try
        {
        // Compared with this exact status text as spelled here; any other value takes the failure
        // branch.
        if (licenseCheckResponse.StatusCode == "SUCESS")
          {
          if (!String.IsNullOrWhiteSpace(licenseCheckResponse.ExecutionToken))
            contextForm.ExecutionTokens.AddCertificate(licenseCheckResponse.ExecutionToken);

          if (NewVersionProcess(contextForm, licenseCheckResponse.LatestVersion))
            NewVersionShowMessage(contextForm, licenseCheckResponse.LatestVersion);
          }
        else
          {
          bool? bFullLicenses   = contextForm.Licenses?.HaveFullLicenses();
          bool? bInvalidLicense = contextForm.Licenses?.HaveInvalidLicenses();

          // The licence form is shown only when full licences exist and at least one is invalid; a
          // null Licenses list gives null and shows nothing.
          if ((bFullLicenses == true) &&
              (bInvalidLicense == true))
            CheckLicenseShowForm(contextForm);
          } // if
        }
      catch (Exception e)
        {
        AppLog.Output.WriteError("Online version check", "Online Version Check", e);
        } // catch
      } // Sync_ProcessOnlineLicense

    /// <summary>
    /// Process an online version callback, performs version checking.
    /// (Self cross-threading, should be called from a worker thread)
    /// </summary>
    /// <param name="contextForm">Context form that is making the call</param>
    /// <param name="versionResponse">Version response from cloud request</param>
    private static void ProcessOnlineVersion(this ExecutionContextForm contextForm, VersionResponse versionResponse)
      {
      _ProcessOnlineVersion syncProcessOnlineVersion = Sync_ProcessOnlineVersion;
      // Moved to the forms thread for the same reason as the licence response.
      contextForm.CallOnFormsThread(syncProcessOnlineVersion, contextForm, versionResponse);
      } // ProcessOnlineVersion

    private static void Sync_ProcessOnlineVersion(this ExecutionContextForm contextForm, VersionResponse versionResponse)
      {
      try
        {
        if (NewVersionProcess(contextForm, versionResponse.LatestVersion))
          NewVersionShowMessage(contextForm, versionResponse.LatestVersion);
        }
      catch (Exception e)
        {
        AppLog.Output.WriteError("Online version check", "Online Version Check", e);
        } // catch
      } // Sync_ProcessOnlineVersion
    } // Interactions
  } // WelmeLio.ApplicationCore.Forms.Extensions
