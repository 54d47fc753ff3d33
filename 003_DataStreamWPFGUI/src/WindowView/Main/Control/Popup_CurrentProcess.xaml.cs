using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Extensions;

namespace DataStream.WPFGUI.WindowView.Main.Control;

/// <summary>
/// Interaktionslogik für Popup_CurrentProcess.xaml
/// </summary>
public partial class Popup_CurrentProcess
{
    public Popup_CurrentProcess()
    {
        InitializeComponent();
    }

    private void Expander_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is Expander expMessage)
        {
            // Runs on Loaded because the template's ContentPresenter only exists once the visual
            // tree is built.
            var presenter = expMessage.FindVisualChild<ContentPresenter>();
            if (presenter is not null)
            {
                // HorizontalAlignment="Stretch" would also work but not with the binding.
                presenter.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
        }
    }

    private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is Expander expMessage)
        {
            // Add Focus on click otherwise will focus ScrollViewer in attached behavior which is also bound.
            expMessage.Focus();
        }
    }
}
