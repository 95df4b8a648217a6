/*
 * Login dialog code-behind that passes PasswordBox contents to LoginViewModel to connect or to
 * reset, and closes the window when the view model raises Termine. The Termine handler follows
 * DataContext: it is removed from the old view model and added to the new one.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class LoginWindow : FluentWindow
{
    public LoginWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is LoginViewModel ancien)
        {
            ancien.Termine -= OnTermine;
        }

        if (e.NewValue is LoginViewModel nouveau)
        {
            nouveau.Termine += OnTermine;
        }
    }

    /// <summary>
    /// PasswordBox.Password is not a dependency property and cannot be bound, so the text is read
    /// here and handed to the view model.
    /// </summary>
    private async void OnConnecter(object sender, RoutedEventArgs e)
    {
        if (DataContext is LoginViewModel vm)
        {
            await vm.ConnecterAsync(MotDePasse.Password);
        }
    }

    private async void OnReinitialiser(object sender, RoutedEventArgs e)
    {
        if (DataContext is LoginViewModel vm)
        {
            await vm.ReinitialiserAsync(NouveauMdp.Password, ConfirmationMdp.Password);
        }
    }

    /// <summary>
    /// Setting DialogResult requires the window to have been opened with ShowDialog, and the bool
    /// becomes that call's return value.
    /// </summary>
    private void OnTermine(bool connecte)
    {
        DialogResult = connecte;
        Close();
    }
}
