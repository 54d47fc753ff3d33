/*
 * Holds a token ID and a file path, and keeps the embedded ExecutionTokenViewModel in step with
 * the path: each change of Path reads an execution token from that file, if one exists there, and
 * gives it to the view model exposed as ExecutionTokenModel.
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
    public class ContentTokenModel : LicenseItemModel
    {
        public ContentTokenModel()
        {
            _executionTokenViewModel = new ExecutionTokenViewModel();
        }

        private Guid _tokenId;

        public Guid TokenID
        {
            get => _tokenId;
            set => SetAndNotify(ref _tokenId, value);
        }

        private string _path;

        public string Path
        {
            get => _path;
            set
            {
                if (SetAndNotify(ref _path, value))
                {
                    // When no file exists at the new path, the view model receives the default
                    // value, which clears any token loaded earlier; an exception from FromFile
                    // leaves the setter with _path already changed.
                    WelmeLio.ApplicationCore.Boot.Product.Licensing.ExecutionToken output = default;

                    if (File.Exists(_path))
                    {
                        output = WelmeLio.ApplicationCore.Boot.Product.Licensing.ExecutionToken.FromFile(_path);
                    }

                    _executionTokenViewModel.ExecutionToken = output;
                }
            }
        }

        private readonly ExecutionTokenViewModel _executionTokenViewModel;

        public ExecutionTokenViewModel ExecutionTokenModel => _executionTokenViewModel;

    
    }
}
