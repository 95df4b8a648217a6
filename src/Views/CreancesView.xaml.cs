using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Créances — Clients.
/// </summary>
public partial class CreancesView : UserControl
{
    /// <summary>Constructeur de la <see cref="CreancesView"/>.</summary>
    public CreancesView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
