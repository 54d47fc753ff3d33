/*
 * Root of the license entity tree, labelled "Licenses" and built with case-insensitive ordinal
 * string comparison.
 */
using LicenceTool.Engine.Model;
using WelmeLio.Core.MVVM.ViewModelTree;
using System;

namespace LicenseTool.ViewModel.Model;

public class LicenseItemTree() : BoundTreeRoot<LicenseItemEntity>("Licenses", StringComparison.OrdinalIgnoreCase)
{
}
