/*
 * Turns engine entities into the content view models shown for a selected tree item. A static
 * TypeToObjectMappper is filled once, in the static constructor, pairing each entity type with its
 * view model type and an update method. ResolveModel passes an entity to that mapper and returns
 * the result as ILicenseItem. Each update method copies onto the view model only the fields the
 * view displays.
 */
using LicenceTool.Engine.Model;
using LicenseTool.ViewModel.Interface;
using LicenseTool.ViewModel.WindowModel.Main.Panel;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.ViewModelTree;
using System;

namespace LicenseTool.ViewModel.Mapper;

public static class MachineRefViewMapper
{
    /// <summary>
    /// Provides a map of <see cref="LicenseItemEntity"/> types to their corresponding view models.
    /// </summary>
    private static readonly TypeToObjectMappper s_objectMap;

    static MachineRefViewMapper()
    {
        s_objectMap = new TypeToObjectMappper();

        // These registrations sit in the static constructor, so they are in place before the first
        // ResolveModel call can reach the mapper.
        s_objectMap.Register<MachineRefEntity, ContentMachineModel>(UpdateMachineRef);
        s_objectMap.Register<ProductRefEntity, ContentProductModel>(UpdateProductRef);
        s_objectMap.Register<LicenseRefEntity, ContentLicenseModel>(UpdateLicenseRef);
        s_objectMap.Register<TokenRefEntity, ContentTokenModel>(UpdateTokenRef);
    }

    public static ILicenseItem ResolveModel(LicenseItemEntity licenseItemEntity) =>
        s_objectMap.Create<LicenseItemEntity, ILicenseItem>(licenseItemEntity);

    private static void UpdateMachineRef(MachineRefEntity entity, ILicenseItem dest)
    {
        // If dest is some other model type, the pattern match fails and nothing is copied, with no
        // exception raised.
        if (dest is ContentMachineModel content)
        {
            content.MachineID = entity.MachineID;
            content.Name = entity.Name;
        }
    }
    private static void UpdateProductRef(ProductRefEntity entity, ILicenseItem dest)
    {
        if (dest is ContentProductModel content)
        {
            content.Code = entity.Code;
            content.Name = entity.Name;
            content.Version = entity.Version;
            // Of the product's paths, only LicensePath is copied; InstallPath and TokenPath are
            // not shown on this model.
            content.LicensePath = entity.LicensePath;
        }
    }

    private static void UpdateLicenseRef(LicenseRefEntity entity, ILicenseItem dest)
    {
        if (dest is ContentLicenseModel content)
        {
            content.LicenseID = entity.LicenseID;
            content.Name = entity.Name;
            content.Path = entity.Path;
        }
    }
    private static void UpdateTokenRef(TokenRefEntity entity, ILicenseItem dest)
    {
        if (dest is ContentTokenModel content)
        {
            content.TokenID = entity.TokenID;
            content.Name = entity.Name;
            content.Path = entity.Path;
        }
    }
}
