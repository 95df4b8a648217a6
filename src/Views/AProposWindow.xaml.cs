using System.Windows;

namespace Obdatix.App.Views;

/// <summary>
/// Fenêtre « À propos ».
/// </summary>
public partial class AProposWindow : Wpf.Ui.Controls.FluentWindow
{
    /// <summary>Constructeur de la <see cref="AProposWindow"/>.</summary>
    public AProposWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Closes without setting a dialog result.
    /// </summary>
    private void Fermer_Click(object sender, RoutedEventArgs e) => Close();
}
