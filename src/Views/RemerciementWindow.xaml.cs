/*
 * Window code-behind that closes itself when the bound RemerciementViewModel raises
 * DemandeFermeture. No DialogResult is set, so a ShowDialog caller gets false.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class RemerciementWindow : FluentWindow
{
    public RemerciementWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is RemerciementViewModel ancien)
        {
            // Close is attached as a method group, and removing it the same way detaches the
            // matching delegate.
            ancien.DemandeFermeture -= Close;
        }

        if (e.NewValue is RemerciementViewModel nouveau)
        {
            nouveau.DemandeFermeture += Close;
        }
    }
}
