/*
 * Closes when its VenteDetailViewModel raises Fermer; the handler moves with DataContext, so a
 * replaced view model no longer closes it.
 */
using Obdatix.App.ViewModels;

namespace Obdatix.App.Views;

public partial class VenteDetailWindow : Wpf.Ui.Controls.FluentWindow
{
    public VenteDetailWindow()
    {
        InitializeComponent();
        DataContextChanged += (_, e) =>
        {
            if (e.OldValue is VenteDetailViewModel ancien) ancien.Fermer -= Close;
            if (e.NewValue is VenteDetailViewModel nouveau) nouveau.Fermer += Close;
        };
    }
}
