using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class VenteDetailWindow : FluentWindow
{
    public VenteDetailWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is VenteDetailViewModel ancien) ancien.Fermer -= Close;
        if (e.NewValue is VenteDetailViewModel nouveau) nouveau.Fermer += Close;
    }
}
