using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Créances — Clients.
/// </summary>
public partial class CreancesView : UserControl
{
    public CreancesView()
    {
        InitializeComponent();
    }
}
