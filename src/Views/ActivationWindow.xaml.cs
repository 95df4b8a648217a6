using System.Windows;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre d'activation : ferme avec le résultat
/// (vrai si l'application est activée).
/// </summary>
public partial class ActivationWindow : Wpf.Ui.Controls.FluentWindow
{
    /// <summary>Constructeur de la <see cref="ActivationWindow"/>.</summary>
    public ActivationWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Detach first so a replaced model's Termine no longer closes this window.
        if (e.OldValue is ActivationViewModel old)
            old.Termine -= OnTermine;
        if (e.NewValue is ActivationViewModel vm)
            vm.Termine += OnTermine;
    }

    private void OnTermine(bool active)
    {
        // Requires the window to be opened with ShowDialog, otherwise setting DialogResult throws.
        DialogResult = active;
        Close();
    }
}
