/*
 * Edit dialog code-behind that closes with ReferenceEditViewModel's Fermer result and accepts
 * files dropped on ZoneDepot. The first dropped path goes to the view model's DeposerPhoto; the
 * Fermer handler moves with DataContext.
 */
using System.Windows;
using Obdatix.App.ViewModels;
using Wpf.Ui.Controls;

namespace Obdatix.App.Views;

public partial class ReferenceEditWindow : FluentWindow
{
    public ReferenceEditWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        ZoneDepot.Drop += OnPhotoDrop;
        ZoneDepot.DragOver += OnPhotoDragOver;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ReferenceEditViewModel ancien)
        {
            ancien.Fermer -= OnFermer;
        }

        if (e.NewValue is ReferenceEditViewModel nouveau)
        {
            nouveau.Fermer += OnFermer;
        }
    }

    private void OnPhotoDragOver(object sender, DragEventArgs e)
    {
        // The copy effect is offered only for file drops, and any other data gets None. Marking
        // the event handled stops later handlers from changing the effect.
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnPhotoDrop(object sender, DragEventArgs e)
    {
        if (DataContext is not ReferenceEditViewModel vm)
        {
            return;
        }

        // Only the first path is used, and any other dropped files are ignored. No extension check
        // is made here.
        if (e.Data.GetData(DataFormats.FileDrop) is string[] fichiers && fichiers.Length > 0)
        {
            vm.DeposerPhoto(fichiers[0]);
        }
    }

    private void OnFermer(bool enregistre)
    {
        DialogResult = enregistre;
        Close();
    }
}
