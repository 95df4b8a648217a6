using System.Windows.Controls;

namespace Obdatix.App.Views;

/// <summary>
/// Vue Caisse.
/// </summary>
public partial class CaisseView : UserControl
{
    public CaisseView()
    {
        InitializeComponent();
    }
}
