/*
 * Dialog code-behind that closes when OnboardingViewModel raises Termine, returning the event's
 * bool as DialogResult. The handler moves with DataContext, so only the current view model can
 * close the window.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class OnboardingWindow : FluentWindow
{
    public OnboardingWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is OnboardingViewModel ancien)
        {
            ancien.Termine -= OnTermine;
        }

        if (e.NewValue is OnboardingViewModel nouveau)
        {
            nouveau.Termine += OnTermine;
        }
    }

    private void OnTermine(bool enregistre)
    {
        DialogResult = enregistre;
        Close();
    }
}
