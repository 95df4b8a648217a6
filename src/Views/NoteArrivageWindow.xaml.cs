/*
 * Dialog code-behind that closes when NoteArrivageViewModel raises Fermer, returning the event's
 * bool as DialogResult. The handler moves with DataContext, so only the current view model can
 * close the window.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class NoteArrivageWindow : FluentWindow
{
    public NoteArrivageWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is NoteArrivageViewModel ancien)
        {
            ancien.Fermer -= OnFermer;
        }

        if (e.NewValue is NoteArrivageViewModel nouveau)
        {
            nouveau.Fermer += OnFermer;
        }
    }

    private void OnFermer(bool enregistre)
    {
        DialogResult = enregistre;
        Close();
    }
}
