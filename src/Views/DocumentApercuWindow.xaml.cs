using System.Windows;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre d'aperçu d'un document ; se ferme à la demande du modèle de vue.
/// </summary>
public partial class DocumentApercuWindow : Wpf.Ui.Controls.FluentWindow
{
    /// <summary>Constructeur de la <see cref="DocumentApercuWindow"/>.</summary>
    public DocumentApercuWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Detach first so a replaced model's Fermer no longer closes this window.
        if (e.OldValue is DocumentApercuViewModel old)
            old.Fermer -= OnFermer;
        if (e.NewValue is DocumentApercuViewModel vm)
            vm.Fermer += OnFermer;
    }

    /// <summary>
    /// Closes without setting a dialog result.
    /// </summary>
    private void OnFermer() => Close();
}
