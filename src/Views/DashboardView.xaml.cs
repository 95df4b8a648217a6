using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Tableau de bord.
/// </summary>
public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        InitializeComponent();
    }
}
