/*
 * Copies VenteLotViewModel.Fermer into DialogResult and rewires the handler when DataContext
 * changes.
 */
using Obdatix.App.ViewModels;

namespace Obdatix.App.Views;

public partial class VenteLotWindow : Wpf.Ui.Controls.FluentWindow
{
    public VenteLotWindow()
    {
        InitializeComponent();
        DataContextChanged += (_, e) =>
        {
            if (e.OldValue is VenteLotViewModel ancien) ancien.Fermer -= OnFermer;
            if (e.NewValue is VenteLotViewModel nouveau) nouveau.Fermer += OnFermer;
        };
    }

    /// <summary>
    /// Setting DialogResult on a modal window closes it.
    /// </summary>
    private void OnFermer(bool valide) => DialogResult = valide;
}
