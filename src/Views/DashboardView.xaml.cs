using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Tableau de bord.
/// </summary>
public partial class DashboardView : UserControl
{
    /// <summary>Constructeur de la <see cref="DashboardView"/>.</summary>
    public DashboardView()
    {
        // Loads the XAML content; the view has no logic of its own.
        InitializeComponent();
    }
}
