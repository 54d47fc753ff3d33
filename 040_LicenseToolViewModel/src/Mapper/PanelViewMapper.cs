/*
 * Gives each panel view model type a display title, using a table filled once in the static
 * constructor. ResolveTitle looks up the given panel in that table and passes null as the second
 * argument to Resolve.
 */
using LicenseTool.ViewModel.Interface;
using LicenseTool.ViewModel.WindowModel.Main.Panel;
using WelmeLio.Core.Collections;

namespace LicenseTool.ViewModel.Mapper;

public static class PanelViewMapper
{
    private static readonly TypeToValueMappper<string> s_panelToTitle;

    static PanelViewMapper()
    {
        s_panelToTitle = new TypeToValueMappper<string>();

        s_panelToTitle.Add<PanelInstructionModel>("Instructions");
        s_panelToTitle.Add<PanelLocalModel>("This Computer");
        s_panelToTitle.Add<PanelStoredModel>("Local Storage");
    }

    public static string ResolveTitle(ILicensePanel licensePanel) => s_panelToTitle.Resolve(licensePanel, null);
}
