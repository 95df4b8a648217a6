/*
 * Confirmation dialog code-behind: the password in MotDePasse goes to
 * ReinitialisationViewModel.ConfirmerAsync. The window closes when the view model raises Termine,
 * returning its bool as DialogResult, and that handler moves with DataContext from the old view
 * model to the new one.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class ReinitialisationWindow : FluentWindow
{
    public ReinitialisationWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ReinitialisationViewModel ancien)
        {
            ancien.Termine -= OnTermine;
        }

        if (e.NewValue is ReinitialisationViewModel nouveau)
        {
            nouveau.Termine += OnTermine;
        }
    }

    private async void OnConfirmer(object sender, RoutedEventArgs e)
    {
        if (DataContext is ReinitialisationViewModel vm)
        {
            // The window stays open after the await; it closes only when Termine is raised.
            await vm.ConfirmerAsync(MotDePasse.Password);
        }
    }

    private void OnTermine(bool confirme)
    {
        DialogResult = confirme;
        Close();
    }
}
