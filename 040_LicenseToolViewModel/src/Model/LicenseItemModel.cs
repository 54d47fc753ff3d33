/*
 * Base for the view models of license items, holding a name and a version; each setter goes
 * through SetAndNotify to raise change notification.
 */
using LicenseTool.ViewModel.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.Collections.Interfaces;
using System;

namespace LicenseTool.ViewModel.Model;

public abstract class LicenseItemModel : NotificationObject, ILicenseItem
{
    private string _name;
    public string Name { get => _name; set => SetAndNotify(ref _name, value); }

    private string _version;
    public string Version { get => _version; set => SetAndNotify(ref _version, value); }
}
