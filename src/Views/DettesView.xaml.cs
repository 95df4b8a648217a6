using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Dettes — Fournisseurs.
/// </summary>
public partial class DettesView : UserControl
{
    public DettesView()
    {
        InitializeComponent();
    }
}
