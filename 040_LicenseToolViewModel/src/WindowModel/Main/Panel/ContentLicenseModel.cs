/*
 * Holds a license ID and a file path, and keeps an embedded LicenseViewModel in step with the
 * path: each change of Path reads a license from that file, if it exists, and hands it to the view
 * model exposed as LicenseModel.
 */
using LicenseTool.ViewModel.Model;
using Microsoft.Win32;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using System;
using System.IO;
using System.Windows;

namespace LicenseTool.ViewModel.WindowModel.Main.Panel
{
    public class ContentLicenseModel : LicenseItemModel
    {
        public ContentLicenseModel()
        {
            _licenseViewModel = new LicenseViewModel();
        }

        private Guid _licenseId;

        public Guid LicenseID
        {
            get => _licenseId;
            set => SetAndNotify(ref _licenseId, value);
        }

        private string _path;

        public string Path
        {
            get => _path;
            set
            {
                if (SetAndNotify(ref _path, value))
                {
                    // A missing file hands the view model the default value, clearing any license
                    // loaded earlier; an exception from FromFile leaves the setter with _path
                    // already changed.
                    WelmeLio.ApplicationCore.Boot.Product.Licensing.License output = default;

                    if (File.Exists(_path))
                    {
                        output = WelmeLio.ApplicationCore.Boot.Product.Licensing.License.FromFile(_path);
                    }

                    _licenseViewModel.License = output;
                }
            }
        }

        private readonly LicenseViewModel _licenseViewModel;

        public LicenseViewModel LicenseModel => _licenseViewModel;
    }
}
