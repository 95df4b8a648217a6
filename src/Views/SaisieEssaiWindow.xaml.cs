/*
 * Closes when its SaisieEssaiViewModel raises Termine, moving the handler whenever DataContext
 * changes so only the current view model can close it.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

/// <summary>Demande d'essai au premier démarrage ; la fermer sans demande quitte l'application.</summary>
public partial class SaisieEssaiWindow : FluentWindow
{
    public SaisieEssaiWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is SaisieEssaiViewModel ancien)
            ancien.Termine -= OnTermine;
        if (e.NewValue is SaisieEssaiViewModel nouveau)
            nouveau.Termine += OnTermine;
    }

    private void OnTermine(bool demande)
    {
        // Gives the code that showed the window whether a request was made.
        DialogResult = demande;
        Close();
    }
}
