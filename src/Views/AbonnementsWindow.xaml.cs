/*
 * Closes the subscriptions window when its AbonnementsViewModel raises DemandeFermeture, moving
 * that handler on each DataContext change. It also asks the view model to save its preference
 * whenever the window closes.
 */
using System.ComponentModel;
using System.Windows;
using Obdatix.App.ViewModels;
using Obdatix.App.Services;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre d'abonnements.
/// </summary>
public partial class AbonnementsWindow : Wpf.Ui.Controls.FluentWindow
{
    /// <summary>Constructeur de la <see cref="AbonnementsWindow"/>.</summary>
    public AbonnementsWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        Closing += OnClosing;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is AbonnementsViewModel old)
            old.DemandeFermeture -= Close;
        if (e.NewValue is AbonnementsViewModel vm)
            vm.DemandeFermeture += Close;
    }

    /// <summary>
    /// Closing fires on every close path, including the title bar and DemandeFermeture, so the
    /// preference is saved either way.
    /// </summary>
    private void OnClosing(object? sender, CancelEventArgs e)
    {
        // Mémorise la préférence à la fermeture.
        (DataContext as AbonnementsViewModel)?.EnregistrerPreference();
    }
}
