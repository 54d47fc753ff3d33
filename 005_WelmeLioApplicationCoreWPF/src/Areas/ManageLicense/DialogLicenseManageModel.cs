/*
 * View model for license management. It wraps AppLicenses.Licenses in a selectable bound
 * collection of ItemLicense rows. When a row becomes selected, that license is shown through
 * LicenseViewModel and TokenModels is refilled with the license's execution tokens. The add,
 * delete, copy and purchase commands act on AppLicenses and on the selection, and use the mediator
 * for dialogs, confirmation and links. The list reloads in OnLicenseChanged, and Close detaches
 * the selection handler that the constructor attached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Model;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.ManageLicense
{
    public class DialogLicenseManageModel : BaseWindowViewModel
    {
        #region Data Member(s)

        /// <summary>
        /// Stays null if AppLicenses.Licenses was null at construction; CanAdd and ActionCanDelete
        /// then return false, which keeps Add and Delete disabled.
        /// </summary>
        private readonly BoundItemCollectionSelect<License, ItemLicense> _viewLicensesSelected;
        private readonly LicenseViewModel _licenseViewModel;
        private readonly ObservableCollection<ExecutionTokenViewModel> _tokenViewModels = new ObservableCollection<ExecutionTokenViewModel>();
        private RelayCommand _rcAdd;
        private RelayCommand _rcDelete;
        private RelayCommand _rcCopy;
        private RelayCommand _rcPurchase;

        #endregion

        #region Constructor(s)

        public DialogLicenseManageModel()
        {
            if (AppLicenses.Licenses != null)
            {
                // Each License is wrapped in an ItemLicense row by the factory lambda.
                _viewLicensesSelected = new BoundItemCollectionSelect<License, ItemLicense>(t => new ItemLicense(t));
                _viewLicensesSelected.Load(AppLicenses.Licenses);
                _viewLicensesSelected.SelectionChanged += _viewLicensesSelected_SelectionChanged;
            }

            _licenseViewModel = new LicenseViewModel();
        }

        #endregion

        #region Method(s) - Public

        public void Close()
        {
            if (_viewLicensesSelected != null)
            {
                // Undoes the SelectionChanged subscription made in the constructor.
                _viewLicensesSelected.SelectionChanged -= _viewLicensesSelected_SelectionChanged;
            }
        }

        #endregion

        #region Method(s) - Protected (overrides)

        protected override void OnLicenseChanged(MsgLicenseChanged licenseChanged)
        {
            // Reloads from the current AppLicenses.Licenses so the rows match the changed store
            // before the base handling runs.
            _viewLicensesSelected.Load(AppLicenses.Licenses);
            base.OnLicenseChanged(licenseChanged);
        }

        #endregion

        #region Propert(ies) - Public

        public BoundItemCollectionSelect<License, ItemLicense> LicenseList => _viewLicensesSelected;
               public LicenseViewModel LicenseModel => _licenseViewModel;
        public ObservableCollection<ExecutionTokenViewModel> TokenModels => _tokenViewModels;

        #endregion

        #region Propert(ies) - Public Projected

        /// <summary>
        /// True only when a license is displayed and IsShipping returns false for it.
        /// </summary>
        public bool ShowTokens => _licenseViewModel?.License != null && !_licenseViewModel.License.IsShipping();
        public string CompanyName => AppEnvironment.CompanyName;
        public string ProductName => AppEnvironment.ProductName;

        #endregion

        #region Propert(ies) - Commands

        public RelayCommand CommandAdd => _rcAdd ?? (_rcAdd = new RelayCommand(ActionAdd, CanAdd));
        public RelayCommand CommandDelete => _rcDelete ?? (_rcDelete = new RelayCommand(ActionDelete, ActionCanDelete));
        public RelayCommand CommandCopy => _rcCopy ?? (_rcCopy = new RelayCommand(ActionCopy, ActionCanCopy));
        public RelayCommand CommandPurchase => _rcPurchase ?? (_rcPurchase = new RelayCommand(ActionPurchase, ActionCanPurchase));

        #endregion

        #region Method(s) - Action(s)

        private void ActionAdd(object objParams)
        {
            MsgShowAddLicense showAddLicense = new MsgShowAddLicense();
            ApplicationInstance.Current.Mediator.SendOne(this, showAddLicense);

            if (showAddLicense.License != null && AppLicenses.Licenses != null)
            {
                // AddLicense returns the position of the new license, which is used to select its
                // row.
                int index = AppLicenses.Licenses.AddLicense(showAddLicense.License);
                _viewLicensesSelected.SetSelectedIndex(index);
            }
        }

        private bool CanAdd(object obj)
        {
            if (_viewLicensesSelected == null)
                return false;
            if (AppLicenses.Licenses == null)
                return false;

            return true;
        }

        private void ActionDelete(object objParams)
        {
            // Copied into a list so the removal loop works on a fixed snapshot, not on the
            // selection that changes as licenses are removed.
            IList<License> delete = _viewLicensesSelected.GetSelectedItems().ToList();

            MsgActionConfirmMultiple confirm = new MsgActionConfirmMultiple()
            {
                Name = "Delete License(s)",
                Message = "Are you sure you want to PERMANENTLY delete the selected license(s)?",
                Items = delete.ToList()
            };

            ApplicationInstance.Current.Mediator.SendOne(this, confirm);

            // Proceed is set on the message by whoever handled the confirmation; when it is false,
            // nothing is removed.
            if (confirm.Proceed)
            {
                foreach (License license in delete)
                {
                    AppLicenses.Licenses.RemoveLicense(license);
                }

                // Removing selected rows can leave nothing selected, so the first remaining row is
                // selected when one exists.
                CheckSelection();
            }
        }

        private bool ActionCanDelete(object objParams)
        {
            if (_viewLicensesSelected == null) return false;

            // Enabled only if at least one valid license would remain unselected. With three
            // licenses of which two are valid, selecting both valid ones gives 0 and disables
            // Delete, while selecting one valid and the invalid one leaves 1 and enables it.
            IList<License> selected = _viewLicensesSelected.GetSelectedItems().ToList();
            HashSet<License> selectedSet = new HashSet<License>(selected);

            int unselectedValid = AppLicenses.Licenses.Count(l => AppLicenses.Licenses.IsValid(l) && !selectedSet.Contains(l));
            return unselectedValid > 0;
        }

        private void ActionCopy(object objParams)
        {
            if (_licenseViewModel.License != null)
            {
                // Puts the text returned by MakeCertificate(true) on the clipboard.
                ClipboardHelper.SetText(_licenseViewModel.License.MakeCertificate(true));
            }
        }

        private bool ActionCanCopy(object objParams)
        {
            if (_licenseViewModel.License == null)
                return false;

            return true;
        }

        private void ActionPurchase(object objParams)
        {
            // Nothing opens when the "download" code translates to a null or empty link.
            string strLink = AppLicenses.TranslateLinkCode("download");

            if (!string.IsNullOrEmpty(strLink))
            {
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(strLink));
            }
        }

        private bool ActionCanPurchase(object obj)
        {
            // Enabled only while a primary license exists.
            return AppLicenses.PrimaryLicense != null;
        }

        #endregion

        #region Method(s) - Events

        private void _viewLicensesSelected_SelectionChanged(BoundItemCollection<License, ItemLicense> sender, BoundSelectChangeEventArgs<License> args)
        {
            // Only events for a row becoming selected update the details, so deselecting a row
            // leaves the last license on display.
            if (args.Item.IsSelected)
            {
                _licenseViewModel.License = args.Item.Model;

                // Cleared first so that tokens of the previously shown license do not remain.
                _tokenViewModels.Clear();

                foreach (ExecutionTokenViewModel model in AppLicenses.ExecutionTokens.GetLicenseTokens(args.Item.Model)
                    .Select(tok => new ExecutionTokenViewModel { ExecutionToken = tok, ShowLicenses = false }))
                {
                    _tokenViewModels.Add(model);
                }

                // ShowTokens depends on the displayed license, so its change is raised explicitly
                // after the license is replaced.
                RaisePropertyChanged(nameof(ShowTokens));
            }
        }

        #endregion

        #region Helper Method(s)

        private void CheckSelection()
        {
            // Nothing is done when the list was never created.
            if (_viewLicensesSelected == null) return;

            // If nothing is selected and we have items, select the first one.
            if (_viewLicensesSelected.SelectedCount == 0 && _viewLicensesSelected.Count > 0)
            {
                _viewLicensesSelected.SetSelectedIndex(0);
            }
        }

        #endregion
    }
}
