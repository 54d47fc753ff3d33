using System.Collections.Generic;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Forms.Controls;
using WelmeLio.ApplicationCore.Forms.Extensions;

namespace WelmeLio.ApplicationCore.Forms;

/// <summary>
/// Holds every tracked window. All access to the list goes through _objLock, and the process exits
/// once the list empties.
/// </summary>
public class FormManger : ApplicationContext {
  readonly object _objLock = new object();
  readonly List<Form> _lstForms = new List<Form>();

  bool _bInjectBanner = true;
  bool _bEnabled = true;

  /// <summary>
  /// Creates a new instance.
  /// </summary>
  internal FormManger() {
  }

  public int Count {
    get {
      lock (_objLock) {
        return _lstForms.Count;
      }
    }
  }

  public Form this[int nIndex] {
    get {
      lock (_objLock) {
        return _lstForms[nIndex];
      }
    }
  }

  /// <summary>
  /// Toggling adds or removes the banner on every tracked form. Setting the current value again
  /// does nothing, so a banner is never added twice.
  /// </summary>
  internal bool InjectBanner {
    get {
      return _bInjectBanner;
    }
    set {
      lock (_objLock) {
        if (_bInjectBanner != value) {
          _bInjectBanner = value;

          foreach (Form frmTarget in _lstForms) {
            if (_bInjectBanner) {
              FormInjectBanner(frmTarget);
            }
            else {
              FormRemoveBanner(frmTarget);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Applies to forms already tracked and to any form added later.
  /// </summary>
  internal bool Enabled {
    get {
      return _bEnabled;
    }
    set {
      lock(_objLock) {
        if (_bEnabled != value) {
          _bEnabled = value;

          foreach (Form frmTarget in _lstForms) {
            frmTarget.Enabled = _bEnabled;
          }
        }
      }
    }
  }

  public void Add(Form frmAdd) {
    lock (_objLock) {
      // Adding the same form twice is ignored, so its handlers are never attached twice.
      if (!_lstForms.Contains(frmAdd)) {
        frmAdd.Load += OnFormLoaded;

        // We wish to care when a window is shown so we can trigger
        // security services after the main window is shown.
        frmAdd.Shown += OnFormShown;

        frmAdd.Closed += OnFormClosed;

        // We wish to care when a window is disposed so we can perform app
        // shutdown.
        frmAdd.Disposed += OnFormDisposed;

        if (_bInjectBanner) {
          FormInjectBanner(frmAdd); 
        }

        // We allow forms to be disabled.
        frmAdd.Enabled = _bEnabled;

        _lstForms.Add(frmAdd);
      }
    }
  }

  /// <summary>
  /// Matches the exact runtime type only, so a subclass of typeForm is not found. Returns the first
  /// match, or null.
  /// </summary>
  public Form Find(System.Type typeForm) {
    lock (_objLock) {
      foreach (Form frmMain in _lstForms) {
        if (frmMain.GetType() == typeForm) {
          return frmMain;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Returns an open form that invoke can be called from.
  /// </summary>
  public Form GetFormForSyncCall() {
    lock (_objLock) {
      // Only the first tracked form is checked. If its handle is not created yet, this returns
      // null even when later forms have handles.
      if (_lstForms.Count > 0) {
        Form frmMain = _lstForms[0];

        if (frmMain.IsHandleCreated) {
          return frmMain;
        }
      }
    }

    return null;
  }

  #region Banner

  /// <summary>
  /// Returns the evaluation banner on the specified form.
  /// </summary>
  public static EvaluationBannerControl FormFindBanner(Form frmMain) {
    EvaluationBannerControl ebcBanner = null;

    // Only direct children are searched, so a banner nested inside a container is not found.
    foreach (Control ctlTarget in frmMain.Controls) {
      ebcBanner = ctlTarget as EvaluationBannerControl;

      if (ebcBanner != null) {
        return ebcBanner;
      }
    }

    return null;
  }

  /// <summary>
  /// Updates the banner to the most recent text.
  /// </summary>
  internal void UpdateBanner() {
    lock (_objLock) {
      if (_bInjectBanner) {
        foreach (Form frmMain in _lstForms) {
          FormUpdateBanner(frmMain);
        }
      }
    }
  }

  #endregion

  #region Events

  void OnFormLoaded(object sender, System.EventArgs e) {
  }

  void OnFormShown(object sender, System.EventArgs e) {
    Form frmShown = (Form)sender;

    // If we have a successful license, then we continue to
    // start the application. Otherwise, we close the form,
    // which will terminate the application without any
    // other features being enabled.
    if (ExecutionContextForm.Current.HaveLicenseCheck(frmShown)) {
      ExecutionContextForm.Current.NewVersionStartCheck();
    }
    else {
      frmShown.Close();
    }
  }

  void OnFormClosed(object sender, System.EventArgs e) {
    // This form has been closed, which will be followed by a
    // 'OnFormDisposed' so nothing special needs to be done here.
  }

  void OnFormDisposed(object sender, System.EventArgs e) {
    bool bQuit = false;
    Form frmMain = (Form)sender;

    lock (_objLock) {
      // A form that was never tracked is not touched, but the count is still checked, so an empty
      // list still ends the app.
      if (_lstForms.Contains(frmMain)) {
        // Moving events off the form and detaching from the list.
        frmMain.Load -= OnFormLoaded;
        frmMain.Shown -= OnFormShown;
        frmMain.Closed -= OnFormClosed;
        frmMain.Disposed -= OnFormDisposed;
        _lstForms.Remove(frmMain);
      }

      // Closing the last form exits the application.
      bQuit = _lstForms.Count == 0;
    }

    // ExitThread runs outside the lock so the shutdown path cannot re-enter while the lock is
    // held.
    if (bQuit) {
      ExitThread();
    } else {
      System.GC.Collect();
    }
  }

  #endregion

  #region Banner Management

  void FormInjectBanner(Form frmTarget) {
    EvaluationBannerControl ebcBanner;

    if (FormFindBanner(frmTarget) != null) {
      return;
    }

    frmTarget.SuspendLayout();

    // We need to add the banner if it is missing.
    ebcBanner = new EvaluationBannerControl();
    // Sized to the primary screen, not to the form. For example, a 1080-pixel-high screen gives a
    // 72-pixel banner.
    ebcBanner.Height = Screen.PrimaryScreen.Bounds.Height / 15;
    ebcBanner.Dock = DockStyle.Bottom;
    ebcBanner.TabStop = false;
    // Assumes the form has an Icon, since a null Icon throws here.
    ebcBanner.ProductLogo = frmTarget.Icon.ToBitmap();

    // First we are going to figure out where the bottom container is so we
    // can inject before it, which is the rule for Windows Forms layouts.
    int nBottomIndex = 0, n;

    // Keeps the last bottom-docked child's index. If there is none, the index stays 0, which
    // places the banner first in the z-order.
    for (n = 0; n < frmTarget.Controls.Count; n++) {
      if (frmTarget.Controls[n].Dock == DockStyle.Bottom) {
        nBottomIndex = n;
      }
    }

    // Now we can inject it.
    frmTarget.Controls.Add(ebcBanner);
    frmTarget.Controls.SetChildIndex(ebcBanner, nBottomIndex);

    // Now we need to get the form to recalculate the positions of
    // our docked and anchored controls.
    foreach (Control ctlTarget in frmTarget.Controls) {
      // Bottom-anchored controls shrink by the banner height so they are not covered.
      // FormRemoveBanner undoes this by the same amount, so both must keep using ebcBanner.Height.
      if ((ctlTarget.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom) {
        ctlTarget.Height -= ebcBanner.Height;
      }
    }

    frmTarget.ResumeLayout();
  }

  void FormUpdateBanner(Form frmTarget) {
    EvaluationBannerControl ebcBanner = FormFindBanner(frmTarget);

    if (ebcBanner != null) {
      ebcBanner.RefreshProductText();
    }
  }

  void FormRemoveBanner(Form frmTarget) {
    EvaluationBannerControl ebcBanner = FormFindBanner(frmTarget);

    if (ebcBanner == null) {
      return;
    }

    // Anything that was docked or anchored to the bottom, needs to
    // grow its height by the same amount that the banner shrinks.
    for (int n = 0; n < frmTarget.Controls.Count; n++) {
      Control ctlTarget = frmTarget.Controls[n];

      if ((ctlTarget.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom) {
        ctlTarget.Height += ebcBanner.Height;
      }
    }

    // Now we can remove the control.
    frmTarget.Controls.Remove(ebcBanner);
  }

  #endregion
}
