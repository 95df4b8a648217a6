/*
 * Code-behind with no logic beyond loading the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Obdatix.App.Views;

public partial class HistoriqueVentesView : UserControl
{
    public HistoriqueVentesView()
    {
        InitializeComponent();
    }
}
