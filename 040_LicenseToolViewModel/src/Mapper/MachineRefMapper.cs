/*
 * Builds a tree of license entities under a LicenseItemTree, one branch per level: the machine
 * goes under the root, each of its products under the machine branch, and each product's licenses
 * and tokens under that product's branch. Each Add call is also given a method that copies fields
 * from one entity to another of the same type.
 */
using LicenceTool.Engine.Model;
using LicenseTool.ViewModel.Model;
using System;

namespace LicenseTool.ViewModel.Mapper;

public static class MachineRefMapper
{
    public static void UpdateTree(MachineRefEntity machineRef, LicenseItemTree licenseTreeTarget)
    {
        // Add returns the new branch, and its Children become the parent for the next level down.
        var machineBranch = licenseTreeTarget.Children.Add(machineRef, UpdateMachineRef);

        foreach (var product in machineRef.Products)
        {
            var productBranch = machineBranch.Children.Add(product, UpdateProductRef);

            foreach (var license in product.Licenses)
                productBranch.Children.Add(license, UpdateLicenseRef);

            foreach (var token in product.Tokens)
                productBranch.Children.Add(token, UpdateTokenRef);
        }
    }

    private static void UpdateMachineRef(MachineRefEntity entity, MachineRefEntity dest)
    {
        dest.MachineID = entity.MachineID;
        dest.Name = entity.Name;
        // The list is cleared before refilling, so dest ends up with exactly the source's products
        // rather than a merge of both lists.
        dest.Products.Clear();
        foreach (var p in entity.Products)
        {
            dest.Products.Add(p);
        }
    }
    private static void UpdateProductRef(ProductRefEntity entity, ProductRefEntity dest)
    {
        // Only the product's own fields are copied here; the Licenses and Tokens collections on
        // dest are left as they are.
        dest.Code = entity.Code;
        dest.Name = entity.Name;
        dest.InstallPath = entity.InstallPath;
        dest.LicensePath = entity.LicensePath;
        dest.TokenPath = entity.TokenPath;
        dest.Version = entity.Version;
    }

    private static void UpdateLicenseRef(LicenseRefEntity entity, LicenseRefEntity dest)
    {
        dest.LicenseID = entity.LicenseID;
        dest.Name = entity.Name;
        dest.Path = entity.Path;
    }
    private static void UpdateTokenRef(TokenRefEntity entity, TokenRefEntity dest)
    {
        dest.TokenID = entity.TokenID;
        dest.Name = entity.Name;
        dest.Path = entity.Path;
    }
}
