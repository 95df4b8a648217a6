/*
 * Code-behind of the sales screen; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Obdatix.App.Views;

public partial class VentesView : UserControl
{
    public VentesView()
    {
        InitializeComponent();
    }
}
